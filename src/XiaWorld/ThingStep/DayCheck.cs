/*
 * Holds a due time as a world day plus a second of that day. Check returns true once the world
 * clock reaches that time, then reschedules addDay days ahead at a random second between 10 and
 * 590.
 */
using Newtonsoft.Json;

namespace XiaWorld.ThingStep {
	#region DayCheck
	[JsonObject(MemberSerialization.OptIn)]
	public class DayCheck {

		[JsonProperty]
		public int Day;
		[JsonProperty]
		public float DaySec;

		public DayCheck() { }

		public bool Check(int addDay = 1) {
			int world_day = World.Instance.DayCount;
			// Example: with Day 5 and DaySec 300, the check passes on day 5 at second 300 or
			// later, or at any time on day 6 onward.
			if (world_day > Day || (world_day == Day && World.Instance.DaySecond >= DaySec)) {
				CreateNextCheckDayAndDaySec(addDay);
				return true;
			}
			return false;
		}

		private void CreateNextCheckDayAndDaySec(int addDay) {
			// The next day counts from the current world day, not the old Day, so missed days are
			// not made up.
			Day = World.Instance.DayCount + addDay;
			DaySec = World.RandomRange(10f, 590f);
		}
	}
	#endregion
}
