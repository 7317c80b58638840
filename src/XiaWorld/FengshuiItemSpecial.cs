/*
 * Holds one data-driven room condition: Kind picks the test, while fParam1/fParam2 and
 * sParam1/sParam2 supply its bounds or names.
 */
using System;
using UnityEngine;

namespace XiaWorld
{
	public class FengshuiItemSpecial
	{
		public string Type;

		public string Desc;

		public float Addtion;

		public string Kind;

		public float fParam1;

		public float fParam2;

		public string sParam1;

		public string sParam2;

		public g_emRoomKind RoomKind;
	}
}
