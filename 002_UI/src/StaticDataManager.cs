/*
 * Keeps a singleton list of Data objects, adding each distinct instance only once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StaticDataManager : Singleton<StaticDataManager>
{
	List<Data> m_Datas = new List<Data>();

	public void RegisterData(Data data)
	{
		if (!m_Datas.Contains(data))
		{
			m_Datas.Add(data);
		}
	}
}
