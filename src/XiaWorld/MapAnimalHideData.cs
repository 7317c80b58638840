/*
 * Plain record of a time, a name and an integer key.
 */
using UnityEngine;

namespace XiaWorld
{
    public class MapAnimalHideData
    {
        public float time;
        public string name;
        public int key;
    }
}
