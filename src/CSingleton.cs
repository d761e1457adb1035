/*
 * Hands out one lazily created T per type argument on first Instance access.
 */
using UnityEngine;

public abstract class CSingleton<T> where T : class, new() {
	private static T instance = null;

	protected CSingleton() {}

	public static T Instance {
		get
		{
			if ( instance == null ) {
				instance = new T();
			}
			return instance;
		}
	}


}
