// Stand-in for SECTR: SECTR_ToolTipAttribute, an inspector tooltip on a field.
[System.AttributeUsage(System.AttributeTargets.Field)]
public class SECTR_ToolTipAttribute : System.Attribute
{
    public readonly string TipText;

    public SECTR_ToolTipAttribute(string tipText)
    {
        TipText = tipText;
    }
}
