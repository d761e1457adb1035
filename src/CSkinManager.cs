/*
 * Singleton that loads each skin's price, state, icon and title from CPurchase JSON into a shared
 * SKIN_INFO list. It keeps the chosen SkinId and a RandomSkinId in PlayerPrefs, and swaps
 * background sprites and skin objects when a skin is applied. The shop edits the list returned by
 * GetSkinInfo and then calls SaveSkin to write it back. When the chosen skin is the random one,
 * GetGameSkinId turns it into a purchased skin, picking again when none is stored or a new game
 * asks for it.
 */
using UnityEngine;

using System.Collections.Generic;
using JSON;

public class CSkinManager : CSingletonGameObj<CSkinManager>
{
	//======================================================================================================

	public const string strP2 = @"KEY_PART_PLACEHOLDER";

	//======================================================================================================
	
	public enum SKIN_ID
	{
		/// <summary>
		/// Values also serve as list and panel indexes. ApplySkin ignores RandomSkin.
		/// </summary>
		RandomSkin = 0,
		DefaultSkin,
		Xmas,
		Egypt,
		Paris,
	};

	//======================================================================================================
	
	public struct SKIN_INFO
	{
		public int nSkinId;
		public double dValue;
		public string strIcon;
		public string strTitle;
		public string strIap;
		public CSkinPanel.PANEL_STATE nState;

		public string ToString()
		{
			return "Skin Info : ID[ " + nSkinId + " ] TITLE [ " + strTitle + " ] VALUE[ " + dValue + " ] STATE[ " + nState + "] IAP[ " + strIap + " ]";
		}
	};

	//======================================================================================================
	
	public const int MAX_SKIN_COUNT = 5;

	//======================================================================================================
	
	public int SkinId { get; set; }
	/// <summary>
	/// The concrete skin shown when SkinId is RandomSkin, stored under SkinRandomId.
	/// </summary>
	public int RandomSkinId { get; set; }

	//======================================================================================================
	
	public GameObject m_objMainUpper;
	public GameObject m_objLandPattern;
	public GameObject m_objSkyPattern;
	public GameObject m_objMountain;

	/// <summary>
	/// Indexed by skin id minus DefaultSkin, so it needs one entry for each non-random skin.
	/// </summary>
	public List<GameObject> m_listSkinObject;
	
	/// <summary>
	/// Holds every skin, purchased or not: MAX_SKIN_COUNT entries in skin id order.
	/// </summary>
	private List<SKIN_INFO> m_listPurchasedSkin;

	//======================================================================================================
	
	private void Awake()
	{
		m_listPurchasedSkin = new List<SKIN_INFO>();
		
		// Loads in Awake so SkinId is set before Start applies it.
		LoadSkin();
	}

	private void Start()
	{

		ApplySkin(GetGameSkinId());

	}
	
	//======================================================================================================
	
	public int GetGameSkinId(bool bNewGame = false)
	{
		if(SkinId != (int)SKIN_ID.RandomSkin)
			return SkinId;
		
		RandomSkinId = PlayerPrefs.GetInt("SkinRandomId");
		
		// A stored 0 means no random pick yet, because GetInt returns 0 for a missing key.
		if(RandomSkinId == (int)SKIN_ID.RandomSkin || bNewGame == true)
		{
			ChangeRandomSkinId();
		}
		
		return RandomSkinId;
	}
	
	//======================================================================================================
	
	public void ChangeRandomSkinId()
	{
		List<SKIN_INFO> avaliableSkinInfos = AvaliableSkinInfos();
		int nCount = avaliableSkinInfos.Count;
		// Falls back to DefaultSkin when no skin is purchased.
		if(nCount == 0)
		{
			RandomSkinId = (int)SKIN_ID.DefaultSkin;
		}
		else
		{
			RandomSkinId = avaliableSkinInfos[Random.Range(0, nCount)].nSkinId;
		}
		
		PlayerPrefs.SetInt("SkinRandomId", RandomSkinId);
	}
	
	//======================================================================================================
	
	public List<SKIN_INFO> AvaliableSkinInfos()
	{
		List<SKIN_INFO> avaliableSkinInfos = new List<SKIN_INFO>();
		
		foreach(SKIN_INFO skinInfo in m_listPurchasedSkin)
		{
			if(skinInfo.nSkinId == (int)SKIN_ID.RandomSkin)
				continue;
			
			// Only entries whose stored state is PURCHASED count, and the random skin never does.
			if(skinInfo.nState != CSkinPanel.PANEL_STATE.PURCHASED)
				continue;
			
			avaliableSkinInfos.Add(skinInfo);
		}
		
		return avaliableSkinInfos;
	}
	
	//======================================================================================================
	
	public void LoadSkin()
	{	
		CPurchase.Initialize();

		// Base info gives the defaults. Saved purchase info is used when it parses, and base info
		// is used otherwise.
		JSONObject baseObj = JSON.JSONObject.Parse(CPurchase.GetBaseInfo());
		JSONObject obj = JSON.JSONObject.Parse(CPurchase.GetPurchaseInfo());

		if(obj == null)
		{
			obj = baseObj;
		}


		Debug.Log(obj.ToString());
		
		for(int i=0;i<MAX_SKIN_COUNT;i++)
		{
			SKIN_INFO skinInfo;

			skinInfo = new SKIN_INFO();

			skinInfo.nSkinId = i;

			JSONObject tmp = obj;
			// A skin missing from the saved JSON takes its entry from base info instead.
			if(obj.GetObject(skinInfo.nSkinId.ToString()) == null)
			{
				tmp = baseObj;
			}

			// Keys: pr is price, st is state, ic is icon, ti is title.
			skinInfo.dValue = tmp.GetObject(skinInfo.nSkinId.ToString()).GetNumber("pr");
			skinInfo.nState = (CSkinPanel.PANEL_STATE)((int)tmp.GetObject(skinInfo.nSkinId.ToString()).GetNumber("st"));
			skinInfo.strIcon = tmp.GetObject(skinInfo.nSkinId.ToString()).GetString("ic");
			skinInfo.strTitle = tmp.GetObject(skinInfo.nSkinId.ToString()).GetString("ti");

			// Only skins 3 and 4, Egypt and Paris, get a store price string. Other skins get an
			// empty one.
			if(i > 2)
			{
				skinInfo.strIap = CBilling.Instance.GetPriceString(GetProductId(i));
			}
			else 
			{
				skinInfo.strIap = string.Empty;
			}

			Debug.Log(skinInfo.ToString());
			
			m_listPurchasedSkin.Add(skinInfo);
		}
		
		// Defaults to DefaultSkin when no skin has been saved.
		SkinId = PlayerPrefs.GetInt("SkinId", (int)SKIN_ID.DefaultSkin);
	}
	
	//======================================================================================================
	
	public List<SKIN_INFO> GetSkinInfo()
	{
		return m_listPurchasedSkin;
	}
	
	//======================================================================================================
	
	public void SaveSkin()
	{	
		PlayerPrefs.SetInt("SkinId", SkinId);

		int i = 0;

		JSONObject jsonObject = new JSONObject();
		
		// Writes Len plus one object per skin, keyed by list position "0" to "4". LoadSkin reads
		// entries back by skin id, which matches because the list is kept in id order. strIap is
		// not saved and is rebuilt on load.
		jsonObject.Add("Len", m_listPurchasedSkin.Count);

		foreach(SKIN_INFO skinInfo in m_listPurchasedSkin)
		{
			JSONObject obj = new JSONObject();

			obj.Add("st", (int)skinInfo.nState);
			obj.Add("ti", skinInfo.strTitle);
			obj.Add("ic", skinInfo.strIcon);
			obj.Add("pr", skinInfo.dValue);
			
			jsonObject.Add(string.Format("{0}",i++), obj);
		}

		CPurchase.UpdatePurchaseInfo(jsonObject.ToString());

	}
	
	//======================================================================================================
	
	private Sprite GetSkinImage(int nSkin, string strImage)
	{
		return (Sprite)Resources.Load(string.Format("Skin/{0}/{1}", nSkin, strImage), typeof(Sprite));
	}
	
	//======================================================================================================

	public void ApplySkin(int nSkin)
	{
		Debug.Log("ApplySkin : " + nSkin);
		
		// Ids below DefaultSkin, meaning RandomSkin, are ignored, so callers resolve the random
		// skin first.
		if(nSkin < (int)SKIN_ID.DefaultSkin)
			return;
		
		if(m_objMainUpper != null)
		{
			m_objMainUpper.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "bg_ptn_main_upper");
		}

		if(m_objMountain != null)
		{
			m_objMountain.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "img_mountain");

			// Places the mountain at y = (sprite height - 2.01) / 2. For example, a sprite 4.01
			// tall goes to y = 1.
			float fBottom = (m_objMountain.GetComponent<SpriteRenderer>().sprite.bounds.size.y - 2.01f) / 2f;
			m_objMountain.transform.localPosition = new Vector3(0, fBottom, 0);
		}

		if(m_objLandPattern != null)
		{
			m_objLandPattern.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "bg_ptn_play_land");
		}
		
		if(m_objSkyPattern != null)
		{
			m_objSkyPattern.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "bg_ptn_play_sky_stretch");
			m_objSkyPattern.GetComponent<SpriteRenderer>().transform.localScale = new Vector3(1f, 1f, 1f);
		}

		// Deactivates every skin object, then activates the one for this skin.
		foreach(GameObject skinobj in m_listSkinObject)
		{
			skinobj.SetActive(false);
		}
		m_listSkinObject[nSkin-(int)SKIN_ID.DefaultSkin].SetActive(true);
	}

	public string GetSkinImagePath(string strFolder, string strImagePath, int nSkinId = -1)
	{
		// -1 means the skin currently used in the game.
		if(nSkinId == -1)
		{
			nSkinId = GetGameSkinId();
		}
		string file = string.Format("Skin/{0}/" + strImagePath, nSkinId);
		// Uses the skin folder path when a resource loads there, otherwise the given folder plus
		// the image path.
		if(Resources.Load(file) != null)
		{
			return file;
		}
		return strFolder + strImagePath;
	}
	
	//======================================================================================================
	
	public string GetProductId(int nSkin)
	{
		string nId = string.Empty;
		
		// Only Egypt and Paris map to store product ids. Every other skin returns an empty string.
		if(nSkin == (int)SKIN_ID.Egypt)
		{
			nId = "theme_egypt";
		}
		else if(nSkin == (int)SKIN_ID.Paris)
		{
			nId = "theme_paris";
		}
		
		return nId;
	}

}
