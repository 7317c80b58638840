/*
 * Declares a job type that adds nothing to JobBase beyond a constructor.
 */
using UnityEngine;

namespace XiaWorld
{
    public class JobFindAndCarry : JobBase
    {
        public JobFindAndCarry()
        {
        }
    }
}
