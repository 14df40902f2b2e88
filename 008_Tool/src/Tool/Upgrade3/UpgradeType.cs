namespace Tool.Upgrade3
{
    /// <summary>
    /// Add is 0 and Delete is 1 through implicit numbering, so a default UpgradeType is Add.
    /// </summary>
    public enum UpgradeType
    {
        Add,//增
        Delete,//删
    }
}
