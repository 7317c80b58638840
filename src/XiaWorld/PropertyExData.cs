/*
 * Plain container of five public float fields, the last one nullable.
 */
using UnityEngine;
namespace XiaWorld
{
    public class PropertyExData
    {
        public float addv;
        public float addp;
        public float basev;
        public float basep;
        public float? ow;
    }
}
