/*
 * Lazily creates one shared MaterialPropertyBlock on first access and returns it to every caller.
 */
using UnityEngine;

public static class MaterialPropertyBlockUtil {
	private static MaterialPropertyBlock _instance;

	public static MaterialPropertyBlock Instance {
		get {
			if ( _instance == null ) {
				_instance = new MaterialPropertyBlock();
			}
			
			return _instance;
		}
	}
}
