using System.Data;

namespace Common
{
    /// <summary>
    /// Language dictionary words and their log.
    /// </summary>
    public class LangDictDS : DataSet
    {
        public LangDictDS()
        {
            DataSetName = "LangDictDS";
            DataSetSchema.addTable(this, "LangDict", "LangDictId", "EngWord", "LangWord", "Lang", "MId");
            DataSetSchema.addLogMast(this);
        }
    }
}
