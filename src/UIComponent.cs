/*
 * Empty MonoBehaviour subclass with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIComponent : MonoBehaviour
{   
}
