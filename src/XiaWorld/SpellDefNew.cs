/*
 * Holds spell definitions for XmlSerializer, with a Spells root containing a List element of Spell
 * items; the serializer skips fields marked XmlIgnore.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
	public class SpellDef
	{
		[XmlIgnore]
		public string FromMod;

		[XmlIgnore]
		public bool _Init;

		[XmlAttribute]
		public string Parent;

		[XmlAttribute]
		public string Name;

		[XmlIgnore]
		public Texture2D Simple;

		/// <summary>
		/// Stays int.MinValue when the XML has no UnLock element, whereas _Base sets it to 1.
		/// </summary>
		public int UnLock = int.MinValue;

		public string DisplayName;

		public string Desc;

		public string Template;

		[XmlArrayItem("li")]
		public List<ModifierPropertyData> Effects;

		public static SpellDef _Base = new SpellDef
		{
			UnLock = 1
		};
	}

	[XmlRoot("Spells")]
	public class SpellDefs
	{
		[XmlArray("List")]
		[XmlArrayItem("Spell")]
		public List<SpellDef> Spells = new List<SpellDef>();
	}
}
