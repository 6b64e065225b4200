namespace UltData.Enum
{
    public enum RecoverFormat
    {
        RF_html,
        RF_pdf,
        RF_csv,
        RF_vcf
    }
}
