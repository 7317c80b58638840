/*
 * Building definitions read from XML: construction mode, terrain needs, produce menu, the making
 * recipe (ThingBeMadeData), a drive or fuel block, and many flag and number fields. The only logic
 * turns the comma-separated Orientation text into a cached list of directions, and GetViewDir uses
 * that list to map a requested facing onto one the building supports. GetViewDir reads
 * Orientation, so it depends on OrientationTxt having been loaded.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld {
    public class BuildingProduceMenuData {
        /// <summary>
        /// One entry of the produce menu; Count defaults to 1.
        /// </summary>
        public string ThingDef;
        public int Count = 1;
    }

    public class BuildingDriveData {
        /// <summary>
        /// Duration 10, DriveJustProdece 0, and a rate range of 0 to 9999 are the concrete values
        /// here; CostStuffCount stays at MinValue.
        /// </summary>
        public static BuildingDriveData _Base = new BuildingDriveData() { Duration = 10, DriveJustProdece = 0, RateMin = 0, RateMax = 9999 };


        [XmlArray("StuffCategories"), XmlArrayItem("Stuff")]
        public List<StuffData> StuffCategories;

        [XmlArray("CostItems"), XmlArrayItem("Item")]
        public List<ItemCostData> CostItems;
        public int CostStuffCount = int.MinValue;

        public string DrivingTexPath;

        public float Duration = float.MinValue;

        public int DriveJustProdece = int.MinValue;

        public int RateMin = int.MinValue;
        public int RateMax = int.MinValue;
    }


    public class BuildingData {

        /// <summary>
        /// Defaults for most flag fields; SnowRenderData is the one vector value here, while the
        /// field's own initializer is Vector3.zero.
        /// </summary>
        public static BuildingData _Base = new BuildingData() {
            DontRemoveVirtual = 0,
            SpringFlag = 0,
            MaxCount = 9999999,
            ShowFree = 0,
            NoFengshui = 0,
            MaxWorker = 0,
            ProducePriority = 0,
            NoColour = 0,
            NoFight = 0,
            AutoUnLock = 1,
            BasePracticeEffectiveness = 1,
            PracticeEffectiveness = 1,
            IsFloor = 0,
            CanMakeRoom = 0,
            LeaveResourcesWhenKilled = 0,
            TerrainAffordanceNeeded = g_emTerrainType.Ground,
            RemovePriceFactor = 0.7f,
            BePackage = 0,
            RestEffectiveness = 1f,
            BuildMode = g_emSelectMode.Single,
            IsDoor = 0,
            IsRoof = 0,
            IsBed = 0,
            SelectProduceStuff = 1,
            BagDrop = 1,
            OwnerCount = 0,
            IsVirtualBuilding = 0,
            SnowRenderData = new Vector3(1.9f, 3, 1)
        };
        public string Perfab;
        public string HelperClass;

        public g_emSelectMode BuildMode;

        public g_emTerrainType TerrainAffordanceNeeded;

        public string FloorDefName;

        public string WorkTexPath;
        public string WorkAnimation;

        [XmlArray("Produces"), XmlArrayItem("Produce")]
        public List<BuildingProduceMenuData> Produces;
        public g_emProduceKind ProduceKind;
        public ThingBeMadeData BeMade;
        public BuildingDriveData Drive;

        public string WoodTexPath;

        public g_emRoomKind RoomKind;

        public string FillTarrain;

        /// <summary>
        /// Raw orientation text from the "Orientation" element; the parsed list is exposed through
        /// the Orientation property.
        /// </summary>
        [XmlElement("Orientation")]
        public string OrientationTxt;

        public int AutoUnLock = int.MinValue;

        public int MaxCount = int.MinValue;

        public int ShowFree = int.MinValue;
        public int OwnerCount = int.MinValue;

        public int IsDoor = int.MinValue;

        public int IsBed = int.MinValue;

        public int CanMakeRoom = int.MinValue;
        public int LeaveResourcesWhenKilled = int.MinValue;
        public float RemovePriceFactor = float.MinValue;
        public int BePackage = int.MinValue;
        public int IsVirtualBuilding = int.MinValue;
        public int DontRemoveVirtual = int.MinValue;
        public int IsRoof = int.MinValue;
        public int NoColour = int.MinValue;
        public int SpringFlag = int.MinValue;
        public int IsFloor = int.MinValue;
        public int MaxWorker = int.MinValue;
        public float RestEffectiveness = float.MinValue;
        public float BasePracticeEffectiveness = float.MinValue;
        public float PracticeEffectiveness = float.MinValue;
        public int NoFight = int.MinValue;
        public int NoFengshui = int.MinValue;
        public int BagDrop = int.MinValue;
        public int ProducePriority = int.MinValue;
        public int SelectProduceStuff = int.MinValue;
        public Vector3 SnowRenderData = Vector3.zero;

        [XmlIgnore]
        private List<g_emThingDir> _Orientation;
        [XmlIgnore]
        public List<g_emThingDir> Orientation { get
            {
                if (_Orientation == null){
                    if (string.IsNullOrEmpty(OrientationTxt)){
                        return null;
                    }

                    _Orientation = new List<g_emThingDir>();

                    var os = OrientationTxt.Split(',');
                    foreach (var e in os)
                    {
                        switch (e)
                        {
                            case "F":
                                _Orientation.Add(g_emThingDir.Down);
                                break;
                            case "B":
                                _Orientation.Add(g_emThingDir.Up);
                                break;
                            case "R":
                                _Orientation.Add(g_emThingDir.Right);
                                _Orientation.Add(g_emThingDir.Left);
                                break;
                        }
                    }
                }
                return _Orientation;
            }
        }

        /// <summary>
        /// Without Down in the list, only a left/right pair is drawn, so Down or Up maps to Left
        /// and the rest to Right. With Down, an unsupported facing falls back step by step, and the
        /// three checks run in order, so a Left that falls to Right can then fall to Down. With
        /// list [Down], Left becomes Right and then Down; with [Down, Right, Left], Up becomes Down
        /// and Left stays Left.
        /// </summary>
        public g_emThingDir GetViewDir (g_emThingDir dir){
            if (!Orientation.Contains(g_emThingDir.Down)){
                if (dir == g_emThingDir.Down || dir == g_emThingDir.Up){
                    return g_emThingDir.Left;
                }
                else {
                    return g_emThingDir.Right;
                }
            }
            else
            {
                if (dir == g_emThingDir.Up && !Orientation.Contains(dir)){
                    dir = g_emThingDir.Down;
                }
                if (dir == g_emThingDir.Left && !Orientation.Contains(dir)){
                    dir = g_emThingDir.Right;
                }
                if (dir == g_emThingDir.Right && !Orientation.Contains(dir)){
                    dir = g_emThingDir.Down;
                }
                return dir;
            }
        }

    }
}
