using SqlSugar;
using UltData.Enum;

namespace UltData.Model
{
    /// <summary>
    /// One setting of the Config table.
    /// </summary>
    public class Config
    {
        [SugarColumn(IsPrimaryKey = true)]
        public ConfigKey Key { get; set; }

        public string Value { get; set; }
    }
}
