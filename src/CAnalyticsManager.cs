/*
 * Sends custom analytics events, each named by a category and carrying string keys with integer
 * values. Batched data waits per category until UpdateEventData sends it. Setting the same key
 * again overwrites the earlier value, and PrepareEventData discards whatever that category had
 * gathered.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

/// <summary>
/// Sends custom events named by category. SetSingleEventData sends one key at once;
/// PrepareEventData, SetEventData and UpdateEventData gather several keys into one event.
/// </summary>
public class CAnalyticsManager : CSingletonGameObj<CAnalyticsManager> {
	public const string playStep = "playStep";
	public const string adImpressions = "adImpressions";
	public const string receiveCoins = "receiveCoins";
	public const string review = "review";
	public const string etc = "etc";
	public const string share = "share";
	public const string spendCoins = "spendCoins";
	public const string purchase = "purchase";
	public const string gamePlay = "gamePlay";

	/// <summary>
	/// An entry exists only from its first Prepare or Set call until UpdateEventData sends it.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> m_dicEventData = new Dictionary<string, Dictionary<string, object>>();

	/// <summary>
	/// This builds a fresh dictionary each call, so any pending batch for the same category is left
	/// untouched.
	/// </summary>
	public void SetSingleEventData(string strCategory, string strKey, int nValue = 1) {
		Dictionary<string, object> dicData = new Dictionary<string, object>();
		dicData.Add(strKey, nValue);
		Analytics.CustomEvent(strCategory, dicData);
	}

	public void PrepareEventData(string strCategory) {
		m_dicEventData[strCategory] = new Dictionary<string, object>();
	}

	public void SetEventData(string strCategory, string strKey, int nValue = 1) {
		if (m_dicEventData.ContainsKey(strCategory) == false) {
			PrepareEventData(strCategory);
		}
		m_dicEventData[strCategory][strKey] = nValue;
	}

	/// <summary>
	/// A category with no pending data is skipped, so calling this twice in a row sends the event
	/// only once.
	/// </summary>
	public void UpdateEventData(string strCategory) {
		if (m_dicEventData.ContainsKey(strCategory) == false) {
			return;
		}
		Analytics.CustomEvent(strCategory, m_dicEventData[strCategory]);
		m_dicEventData.Remove(strCategory);
	}
}
