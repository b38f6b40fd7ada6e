namespace Fungus
{
    /// <summary>
    /// Used by Fungus Prefabs to specify how they should be configured.
    /// </summary>
	public enum FungusModuleOptions 
    {
        /// <summary>Prefab will only use Variables defined in Global variables.</summary>
        UseGlobalVariables = 0,
        /// <summary>Prefab will only use Variables defined in Fungus variables block.</summary>
        UseFungusVariable = 1,
        /// <summary>Prefab will not use Start or Variables block</summary>
        NoFungusModule = 2
	}
}
