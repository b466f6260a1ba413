namespace IQTool.Command
{
    /// <summary>
    /// What the ISDU window does with its entry.
    /// </summary>
    public enum ISDUAction
    {
        AddNew,
        Edit,
    }
}
