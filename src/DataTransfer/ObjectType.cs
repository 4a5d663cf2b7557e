using System;


namespace Tekla.DataSharing.DataTransfer
{
    /// <summary>
    /// Object type
    /// </summary>
    public class ObjectType : BaseObject
    {
        /// <summary>
        /// Constructs an ObjectType
        /// </summary>
        public ObjectType()
        {
        }

        /// <summary>
        /// Enum value
        /// </summary>
        public int EnumValue { get; set; }
    }
}
