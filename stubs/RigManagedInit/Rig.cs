// Stand-in for RigManagedInit, the managed loader of the in-game library's native dependencies
// (the overlay renderer's DLLs): not rebuilt here. It keeps whether they are loaded.
namespace RigManagedInit
{
    public static class Rig
    {
        public static bool DependenciesLoaded { get; private set; }

        public static void Managed_IGL_LoadDependencies()
        {
            DependenciesLoaded = true;
        }

        public static void Managed_IGL_UnloadDependencies()
        {
            DependenciesLoaded = false;
        }
    }
}
