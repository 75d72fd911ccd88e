/*
 * Reports texture memory. BuildTexturesLog scans every loaded Texture2D, estimates each one's size
 * from its dimensions and a per-pixel bit count chosen by format, sorts them largest first, and
 * writes a text report of the top entries. It can also list the textures that have mipmaps. The
 * persistent component listens to Application.lowMemory while enabled and sends the report once,
 * as an error log and an analytics exception event. LogTextureMemory writes the report to the log
 * on demand. Sizes are held in bits by MemorySize and printed in decimal units.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using Core;

public class MemoryWarningManager : MonoBehaviour
{
	/// <summary>
	/// Caps only the "largest" section of the report; the mipmap section lists every match.
	/// </summary>
	public static readonly int LOG_TEXTURE_COUNT = 50;

	/// <summary>
	/// Makes OnLowMemory report only the first warning this instance receives.
	/// </summary>
	private bool m_SentLog;

	public static void LogTextureMemory()
	{
		Debug.Log(Str.Build("MemoryWarningManager.LogTextureMemory: ", BuildTexturesLog(true)));

		string message = "MemoryWarningManager.LogTextureMemory";
		string data = BuildTexturesLog(true);
		Debug.Log(Str.Build(message, data));
	}

	private static string BuildTexturesLog(bool includeMipmapsWarning)
	{
		Texture2D[] allTextures = Resources.FindObjectsOfTypeAll<Texture2D>();
		Texture2DArray[] allTextureArrays = Resources.FindObjectsOfTypeAll<Texture2DArray>();

		List<TextureInfo> infoList = new List<TextureInfo>(LOG_TEXTURE_COUNT);
		List<TextureInfo> mipMapList = new List<TextureInfo>(LOG_TEXTURE_COUNT);
		for (int i = 0; i < allTextures.Length; i++)
		{
			infoList.Add(new TextureInfo(allTextures[i]));

			// With false the mipmap list stays empty, but its warning header is still written.
			if(includeMipmapsWarning)
			{
				if (allTextures[i].mipmapCount > 1)
					mipMapList.Add(new TextureInfo(allTextures[i]));
			}
		}
		// Sorting uses TextureInfo.CompareTo, which puts the largest sizes first.
		infoList.Sort();
		mipMapList.Sort();

		Str.AddLine("Largest loaded textures:");
		for (int i = 0; i < Mathf.Min(infoList.Count, LOG_TEXTURE_COUNT); i++)
			Str.AddLine("   ", (i + 1).ToString(), ". ", infoList[i].ToString());

		Str.AddLine("WARNING these textures have mipmaps turned on:");
		for (int i = 0; i < mipMapList.Count; i++)
			Str.AddLine("   ", mipMapList[i].ToString());

		return Str.Finish();
	}

	private struct TextureInfo : IComparable
	{
		public Texture2D m_Texture;
		public int m_PerPixelSize;
		public MemorySize m_Size;
		public bool m_Compresssed;

		public TextureInfo(Texture2D texture)
		{
			if (texture == null)
			{
				m_Texture = null;
				m_PerPixelSize = 0;
				m_Size = new MemorySize(0);
				m_Compresssed = false;
				return;
			}

			m_Texture = texture;
			// The 32-bit default stays in place for formats not listed below, after the warning is
			// logged.
			m_PerPixelSize = 32;
			m_Compresssed = false;
			switch (texture.format)
			{
				// Crunched formats are sized like their block-compressed counterparts, at 4 or 8
				// bits per pixel.
				case TextureFormat.DXT1Crunched:
				case TextureFormat.ETC_RGB4Crunched:
					m_PerPixelSize = 4;
					m_Compresssed = true;
					break;

				case TextureFormat.ETC2_RGBA8Crunched:
					m_PerPixelSize = 8;
					m_Compresssed = true;
					break;

				case TextureFormat.DXT5Crunched:
					m_PerPixelSize = 8;
					m_Compresssed = true;
					break;

				case TextureFormat.PVRTC_RGB2:
				case TextureFormat.PVRTC_RGBA2:
					m_PerPixelSize = 2;
					m_Compresssed = true;
					break;

				case TextureFormat.DXT1:
				case TextureFormat.BC4:
				case TextureFormat.PVRTC_RGB4:
				case TextureFormat.PVRTC_RGBA4:
				case TextureFormat.ETC_RGB4:
				case TextureFormat.ETC2_RGB:
					m_PerPixelSize = 4;
					m_Compresssed = true;
					break;

				case TextureFormat.DXT5:
				case TextureFormat.BC6H:
				case TextureFormat.BC7:
				case TextureFormat.BC5:
				case TextureFormat.ETC2_RGBA8:
					m_PerPixelSize = 8;
					m_Compresssed = true;
					break;

				case TextureFormat.Alpha8:
					m_PerPixelSize = 8;
					break;

				case TextureFormat.ARGB4444:
				case TextureFormat.RGB565:
				case TextureFormat.R16:
				case TextureFormat.RGBA4444:
					m_PerPixelSize = 16;
					break;

				case TextureFormat.RGB24:
					m_PerPixelSize = 24;
					break;

				case TextureFormat.RGBA32:
				case TextureFormat.ARGB32:
				case TextureFormat.BGRA32:
					m_PerPixelSize = 32;
					break;

				default:
					Debug.LogWarning(Str.Build("MemoryWarningManager.GetTextureSize: The texture ", m_Texture.name, " has the unrecognized format ", m_Texture.format.ToString(), "."));
					break;
			}

			// The result is in bits and covers only the base level, not the mip levels. For
			// example, 1024x1024 at 4 bits per pixel gives 4194304 bits, which MemorySize prints
			// as "524kb 288bytes".
			m_Size = new MemorySize(m_Texture.width * m_Texture.height * m_PerPixelSize);
		}

		public int CompareTo(object obj)
		{
			var otherTextureInfo = (TextureInfo)obj;
			// Subtracting this size from the other's size sorts larger textures first.
			return otherTextureInfo.m_Size.m_TotalSize - m_Size.m_TotalSize;
		}

		public override string ToString()
		{
			// A TextureInfo built from a null texture prints as null.
			if (m_Texture == null) return null;

			return Str.Build("name \"", m_Texture.name, "\", width ", m_Texture.width.ToString(), ", height ", m_Texture.height.ToString(), ", approximate size ", m_Size.ToString(), ", format ", m_Texture.format.ToString());
		}
	}

	private struct MemorySize
	{
		/// <summary>
		/// Total size in bits.
		/// </summary>
		public int m_TotalSize;

		public MemorySize(int totalSize)
		{
			this.m_TotalSize = totalSize;
		}

		/// <summary>
		/// Each unit divides the one below by 1000, not 1024, and integer division drops the
		/// remainder.
		/// </summary>
		public int TotalSizeBytes => m_TotalSize / 8;

		public int TotalSizeKilobytes => TotalSizeBytes / 1000;

		public int TotalSizeMegabytes => TotalSizeKilobytes / 1000;

		public int TotalSizeGigabytes => TotalSizeMegabytes / 1000;

		/// <summary>
		/// Shows the largest nonzero unit and the remainder in the next unit down. For example,
		/// 12,345,678 bytes prints as "12mb 345kb".
		/// </summary>
		public string ToString()
		{
			if (TotalSizeGigabytes > 0)
				return Str.Build(TotalSizeGigabytes.ToString(), "gb ", (TotalSizeMegabytes - (TotalSizeGigabytes * 1000)).ToString(), "mb");

			if (TotalSizeMegabytes > 0)
				return Str.Build(TotalSizeMegabytes.ToString(), "mb ", (TotalSizeKilobytes - (TotalSizeMegabytes * 1000)).ToString(), "kb");

			if (TotalSizeKilobytes > 0)
				return Str.Build(TotalSizeKilobytes.ToString(), "kb ", (TotalSizeBytes - (TotalSizeKilobytes * 1000)).ToString(), "bytes");

			if (TotalSizeBytes > 0)
				return Str.Build(TotalSizeBytes.ToString(), "bytes");

			return Str.Build(m_TotalSize.ToString(), "bits");
		}
	}

	/// <summary>
	/// Kept across scene loads so that the lowMemory subscription stays in place.
	/// </summary>
	void Awake()
	{
		m_SentLog = false;
		DontDestroyOnLoad(gameObject);
	}

	private void OnEnable()
	{
		Application.lowMemory += OnLowMemory;
	}

	private void OnDisable()
	{
		Application.lowMemory -= OnLowMemory;
	}

	private void OnLowMemory()
	{
		if (m_SentLog)
			return;

		m_SentLog = true;

		string message = "MemoryWarningManager.OnLowMemory: LOW MEMORY WARNING!";
		// Builds the report without gathering mipmapped textures.
		string data = BuildTexturesLog(false);
		Debug.LogError(Str.Build(message, data));
		AnalyticsManager.Instance.SendExceptionEvent(message, data, "Low_Memory_Warning");
	}
}
