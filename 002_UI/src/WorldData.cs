/*
 * Holds one world's configuration loaded as data, and a lookup by world index. The rotation
 * arrives as a comma-separated string that PostEditorFill parses into three serialized floats,
 * read back through WorldRotationVector. WorldDataDB builds its index map on first use and wraps
 * out-of-range requests to the first or last world.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class WorldData : Data {
	[JsonProperty("Name")]		public string	Name {	get;	private set;	}
	[JsonProperty("StartLevelIndex")]		public int		StartLevelIndex {	get;	private set;	}
	[JsonProperty("EndLevelIndex")]		public int		EndLevelIndex {	get;	private set;	}
	[JsonProperty("WorldRotation")]		public string			m_WorldRotation;
	public float			m_RotX;
	public float			m_RotY;
	public float			m_RotZ;
	
	[JsonIgnore]		public Vector3 WorldRotationVector { get { return new Vector3(m_RotX, m_RotY, m_RotZ); } }

	[JsonProperty("WorldIndex")]		public int		WorldIndex {	get;	private set;	}
	[JsonProperty("EnterTriggerName")]		public string			EnterTriggerName {	get;	private set;	}
	[JsonProperty("LeaveTriggerName")]		public string			LeaveTriggerName {	get;	private set;	}
	[JsonProperty("WorldImage")]		public string			WorldImage {	get;	private set;	}
	[JsonProperty("WorldRender")]		public string			WorldRender {	get;	private set;	}
	[JsonProperty("WorldBG")]		public string			WorldBG {	get;	private set;	}
	[JsonProperty("AdPlayCount")]		public int				AdPlayCount {	get;	private set;	}
	[JsonProperty("PreReq")]    public int PreReq { get; private set;  }

	//============================================================================================ PUBLIC
	public override void PostEditorFill() {
		// E.g. "0,90,0" gives (0,90,0) and "45" gives (45,1,1), since missing parts keep the
		// values of Vector3.one. Parsing uses the invariant culture, so '.' is the decimal
		// separator on any device. An empty or non-numeric part throws FormatException.
		string[] values = m_WorldRotation.Split(',');
		Vector3 rot = Vector3.one;
		if (values.Length >= 1) {
			rot.x = float.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture);
		}
		if (values.Length >= 2) {
			rot.y = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		if (values.Length >= 3) {
			rot.z = float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
		}

		m_RotX = rot.x;
		m_RotY = rot.y;
		m_RotZ = rot.z;
	} // PostEditorFill()

} // class WorldData

//################################################################################################ WorldDataDB
public class WorldDataDB : DataBase<WorldData, WorldDataDB> {
	private Dictionary<int, WorldData>	m_ByIndex;

	//============================================================================================ PUBLIC
	public static WorldData ByWorldIndex(int index) {
		if (DBSingleton<WorldDataDB>.Instance.m_ByIndex == null) {
			DBSingleton<WorldDataDB>.Instance.m_ByIndex = new Dictionary<int, WorldData>();
			List<WorldData> data = DataBase<WorldData, WorldDataDB>.GetValues();
			foreach (WorldData d in data) {
				// A repeated WorldIndex keeps the first entry.
				if (!DBSingleton<WorldDataDB>.Instance.m_ByIndex.ContainsKey(d.WorldIndex)) {
					DBSingleton<WorldDataDB>.Instance.m_ByIndex.Add(d.WorldIndex, d);
				}
			}                                                     
		}
		
		// Default to 1 if outside of the index range
		if(index > DBSingleton<WorldDataDB>.Instance.m_ByIndex.Count) {
			// With three worlds, index 4 becomes 1 and index 0 becomes 3. This assumes the indices
			// run from 1 to Count; otherwise the lookup below logs an error and returns null.
			index = 1;
		}

		//get the last world
		if (index < 1) {
			index = DBSingleton<WorldDataDB>.Instance.m_ByIndex.Count;
		}

		WorldData result = null;
		if (!DBSingleton<WorldDataDB>.Instance.m_ByIndex.TryGetValue(index, out result)) {
			// "f0" on an int prints it as a plain whole number.
			Debug.LogError("failed to get world data for id " + index.ToString("f0"));
		}

		return result;
	} // ByWorldIndex()
} // class WorldDataDB
