using System;

namespace Common.Model
{
    /// <summary>
    /// A configuration value of a user.
    /// </summary>
    public class Config
    {
        public string valueType;
        public decimal numValue;
        public int intNumValue;
        public DateTime dtValue;
        public string charValue;
        public string charSubValue;
    }
}
