/*
 * Describes stage and bottleneck data for XmlSerializer. A GongStage, identified by its Name and
 * Level attributes, lists its necks under Neck elements. Each GongStageNeck carries costs, rewards
 * and outcome strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
	public class GongStageNeck
	{
		/// <summary>
		/// Read from each Resource item of ResourceCost, with kind and value given as attributes.
		/// </summary>
		public class BottleNeckCost
		{
			[XmlAttribute]
			public g_emPracticeResourceType kind;

			[XmlAttribute]
			public float value;
		}

		[XmlAttribute]
		public string Name;

		[XmlAttribute]
		public float Location;

		[XmlAttribute]
		public g_emGongBottleNeckType Kind;

		/// <summary>
		/// Field initializers such as this 100 stay in place when the XML leaves the element out,
		/// so they act as defaults.
		/// </summary>
		public int Value = 100;

		public string DisplayName;

		public string Desc;

		public float ExploreValue;

		public string Story = "sys_brokenneck";

		public float NeckCountdown;

		public string SuccessChange = "1";

		public string FailedChangeAdd = "0";

		public float ThunderValue = 100f;

		public float CostTime = 10f;

		[XmlArrayItem("Item")]
		public List<ItemCostData> ItemCost;

		[XmlArrayItem("Resource")]
		public List<BottleNeckCost> ResourceCost;

		[XmlArrayItem("li")]
		public List<NpcDamagePackUnit> Damages;

		public float AddMaxAge;

		public float AddLingMax;

		public float AddPracticeNeed;

		public float AddLingAbsorbSpeed;

		public int AddEsotericaMax;

		public string AddModifier;

		public string FailModifier;

		[XmlArrayItem("li")]
		public List<string> Esoterocas;
	}

	public class GongStage
	{
		[XmlAttribute]
		public string Name;

		[XmlAttribute]
		public int Level;

		public int Value;

		[XmlArrayItem("Neck")]
		public List<GongStageNeck> Necks;

		public string DisplayName;

		public string Desc;
	}
}
