/*
 * Keeps a map from tag name to integer level for one Thing and answers range checks against it. A
 * missing tag or a null map reads as level 0, and a check returns either the level or 0 on
 * failure, so a tag at level 0 never passes. CheckTagString applies several range checks from one
 * string and needs every one of them to pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace XiaWorld
{
    public class TagData
    {
        public Dictionary<string, int> m_mapTags = new Dictionary<string, int>();

        public Thing Thing { get; private set; }
        public TagData(Thing t)
        {
            Thing = t;
        }

        /// <summary>
        /// Overwrites any earlier level for the same tag, and rebuilds the map if it was set to
        /// null.
        /// </summary>
        public void SetTag(string tag, int level = 1)
        {
            if (m_mapTags == null)
            {
                m_mapTags = new Dictionary<string, int>();
            }
            m_mapTags[tag] = level;
        }
        public void RemoveTag(string tag)
        {
            if (m_mapTags == null)
            {
                return;
            }
            m_mapTags.Remove(tag);
        }
        public int GetTagLevel(string tag)
        {
            if (m_mapTags == null)
            {
                return 0;
            }
            int level = 0;
            m_mapTags.TryGetValue(tag, out level);
            return level;
        }
        /// <summary>
        /// Returns 0 both when the level is out of range and when the level is 0. For example,
        /// level 3 with range 2 to 5 returns 3, while level 6 returns 0.
        /// </summary>
        public int CheckTag(string tag, int min, int max)
        {
            int lvl = GetTagLevel(tag);
            if (lvl >= min && lvl <= max)
            {
                return lvl;
            }
            return 0;
        }
        public int CheckTag(string tag)
        {
            return CheckTag(tag, 1, int.MaxValue);
        }
        /// <summary>
        /// The string holds ';'-separated entries of the form name[,min[,max]], where min defaults
        /// to 0 and max to int.MaxValue. For example, "fire,2,5;wet" passes with fire 3 and wet 1,
        /// but fails with fire 1 or with wet absent. An empty string passes, and a bad number makes
        /// int.Parse throw.
        /// </summary>
        public bool CheckTagString(string tagstring)
        {
            if (string.IsNullOrEmpty(tagstring))
                return true;
            var tags = tagstring.Split(';');
            foreach (var s in tags)
            {
                var ss = s.Split(',');
                int min = 0;
                int max = int.MaxValue;
                string name = ss[0];
                if (ss.Length > 1)
                    min = int.Parse(ss[1]);
                if (ss.Length > 2)
                    max = int.Parse(ss[2]);
                if (CheckTag(name, min, max) == 0)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns null rather than an empty list when there are no tags; otherwise it returns a
        /// new list copied from the keys.
        /// </summary>
        public List<string> GetTagNames()
        {
            if (m_mapTags == null || m_mapTags.Count == 0)
            {
                return null;
            }
            return new List<string>(m_mapTags.Keys);
        }
    }

    public class NoStackFlagDef
    {
        public const int Egg = 0;
    }
}
