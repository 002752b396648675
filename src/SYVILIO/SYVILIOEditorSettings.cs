using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO
{
    /// <summary>
    /// A resource used globally in the project to set settings for the unity editor
    /// </summary>
	public class SYVILIOEditorSettings : ScriptableObject
    {
        [SerializeField]
        private PlayerDataAsset _editorSaveData;
        [SerializeField]
        private bool _useEditorSaveData = true;

        private static SYVILIOEditorSettings _instance;

        /// <summary>
        /// False whenever the settings asset cannot be loaded, so such builds never use the editor
        /// save data.
        /// </summary>
        public static bool useEditorSaveData => Instance?._useEditorSaveData ?? false;
		/// <summary>
		/// Null if the settings or the asset are missing; csnull turns a destroyed Unity object
		/// into a real null so that ?. can work on it.
		/// </summary>
		public static PlayerData editorSaveData => Instance?._editorSaveData.csnull()?.playerData;
        
        public static SYVILIOEditorSettings Instance
        {
            get
            {
                // The Unity bool check also treats a destroyed asset as absent and loads it again.
                if (!_instance)
                {
                    // The asset must sit in a Resources folder under exactly this name.
                    _instance = Resources.Load<SYVILIOEditorSettings>("SYVILIOEditorSettings");
                    if (_instance == null)
                    {
                        return null; //we are not in the editor. 
                    }
                }
                return _instance;
            }
        }
    }
}
