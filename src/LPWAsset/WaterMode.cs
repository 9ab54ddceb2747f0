/*
 * This is a flags enum; Simple is zero, so Reflective | Refractive gives 3.
 */
using System;

namespace LPWAsset
{
    [Flags]
    public enum WaterMode
    {
        Simple = 0,
        Reflective = 1,
        Refractive = 2,
    }
}
