namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Definition of a group set: groups shown together, either side by side (each may take the
    /// group set's index) or as radio tabs that choose one of them.
    /// </summary>
    public class TypeGroupSet : TypeGroup
    {

    }
}
