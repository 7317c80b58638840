/*
 * Groups entries by name, keeping for each name a count, a summed value, its distinct description
 * strings and every attached data object. ItemDid walks the groups in ascending order of a sort
 * key, which defaults to the summed value, and passes each group to a callback with a label and
 * joined descriptions. For example, adding "A" twice with values 2 and 3 yields one group with
 * label "[2]A" and value 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace XiaWorld
{
    public class ListFix
    {
        public class ListFixItem
        {
            public string name;
            public int count;
            public float value;
            public List<string> desc = new List<string>();

            public List<object> datas = new List<object>();
        }

        /// <summary>
        /// Keyed by entry name, so each distinct name has exactly one group.
        /// </summary>
        private Dictionary<string, ListFixItem> m_mapDatas = new Dictionary<string, ListFixItem>();
        /// <summary>
        /// When false, labels never show the repeat count.
        /// </summary>
        private bool showcount = true;


        public ListFix(bool _showcount = true)
        {
            showcount = _showcount;
        }

        /// <summary>
        /// A repeated name increments count and adds value; des is stored only once per distinct
        /// string, but itemdata, including null, is appended on every call.
        /// </summary>
        public void AddItem(string name, float value, string des, object itemdata = null)
        {
            ListFixItem item;
            if(m_mapDatas.TryGetValue(name, out item) == false)
            {
                item = new ListFixItem();
                item.name = name;
                m_mapDatas[name] = item;
            }

            item.count++;
            item.value += value;
            item.datas.Add(itemdata);

            if(item.desc.Contains(des)==false)
                item.desc.Add(des);
        }

       

        /// <summary>
        /// Returns the live dictionary, so changes made through it alter this instance.
        /// </summary>
        public Dictionary<string, ListFixItem> GetItems()
        {
            return m_mapDatas;
        }

        /// <summary>
        /// OrderBy sorts ascending and is stable, so groups with equal keys keep their dictionary
        /// enumeration order.
        /// </summary>
        public void ItemDid(Action<string, float, string, List<object>> func, Func<KeyValuePair<string, ListFixItem>, float> sortfunc = null)
        {
            if (sortfunc == null)
            {
                sortfunc = d =>
                {
                    return d.Value.value;
                };
            }

            IOrderedEnumerable<KeyValuePair<string, ListFixItem>> orderdata = m_mapDatas.OrderBy(sortfunc);

            foreach (KeyValuePair<string, ListFixItem> item in orderdata)
            {
                string str = string.Empty;
                // The count prefix appears only when a name was added more than once and showcount
                // is on; for example, 3 additions of "Sword" give "[3]Sword".
                if (item.Value.count > 1 && showcount)
                {
                    str = string.Format("[{1}]{0}", item.Value.name, item.Value.count);
                }
                else
                {
                    str = string.Format("{0}", item.Value.name);
                }

                string desc = string.Empty;
                string lastbuffer = string.Empty;
                for (int i = 0; i < item.Value.desc.Count; i++)
                {
                    string buffer = item.Value.desc[i];

                    // Empty or null descriptions are skipped, and each kept one is followed by two
                    // newlines, so a non-empty result ends with "\n\n".
                    if (string.IsNullOrEmpty(buffer) || buffer == lastbuffer)
                        continue;

                    desc += string.Format("{0}{1}",buffer, "\n\n");
                    lastbuffer = buffer;
                }

                func(str, item.Value.value, desc, item.Value.datas);
            }
        }
    }


}
