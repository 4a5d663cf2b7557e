using System;


namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Access level 
    /// </summary>
    public class AccessLevel : BaseObject
    {
        /// <summary>
        /// Constructs an AccessLevel
        /// </summary>
        public AccessLevel()
        {
        }

        /// <summary>
        /// Enum value
        /// </summary>
        public int EnumValue { get; set; }
    }
}
