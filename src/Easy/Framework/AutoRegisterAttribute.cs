/*
 * Empty marker attribute; its presence on a class is all it carries.
 */
using System;
using UnityEngine;

namespace Easy.Framework
{
    public class AutoRegisterAttribute : Attribute { }

}
