namespace Dalrivex.DesignAtoms.Model
{
    /// <summary>
    /// Group children are included by default. Placeholder children and the variables-only filter
    /// are off unless set.
    /// </summary>
    public class GetAllItemsOptions
    {
        public bool IncludeGroupItemChildren = true;
        public bool IncludePlaceholderItemChildren;
        public bool IncludeVariablesOnly;
    }
}
