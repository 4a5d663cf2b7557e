/*
 * Gives every implementing object a Guid Id that can be read and set.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public interface IBaseObject
    {
        Guid Id { get; set; }
    }
}
