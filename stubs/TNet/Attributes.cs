// Stand-in for the TNet networking library: the [RFC] (remote function) and [RCC] (remote creation) attributes.
using System;

namespace TNet
{
    /// <summary>Marks a method of a script that remote calls can reach, by method name or by this id.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class RFC : Attribute
    {
        public byte id;

        public RFC() { }

        public RFC(byte rid)
        {
            id = rid;
        }
    }

    /// <summary>Marks a static method that builds a networked object: it gets the prefab and the
    /// creation arguments and returns the GameObject it made.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class RCC : Attribute
    {
        public byte id;

        public RCC() { }

        public RCC(byte rid)
        {
            id = rid;
        }
    }
}
