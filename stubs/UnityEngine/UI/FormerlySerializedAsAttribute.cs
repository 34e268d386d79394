// Stand-in for Unity's UnityEngine.Serialization namespace: src only names it in a using line, so
// this empty FormerlySerializedAs attribute type is all there is.
using System;

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { }
}
