namespace M4A1Mod.Modules
{
    /// <summary>
    /// One renderer of the character model, found by its ChildLocator name.
    /// </summary>
    public class CustomRendererInfo
    {
        public string childName;
    }
}
