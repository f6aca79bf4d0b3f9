/*
 * A contract with one method that returns a Type, the registered component base class type.
 */
using System;

namespace ClockStone
{
    public interface IRegisteredComponent
    {
        Type GetRegisteredComponentBaseClassType();
    }
}
