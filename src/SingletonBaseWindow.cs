/*
 * Window base that exposes the latest constructed instance through a static Instance for each
 * closed generic type.
 */
using System;
using UnityEngine;

public class SingletonBaseWindow<T> : BaseWindow where T : class, new()
{
    static T _Instance;

    public SingletonBaseWindow()
    {
        // Null, and the error is logged, when this object is not a T, that is when the generic
        // argument does not match the subclass.
        _Instance = this as T;
        if (_Instance == null)
        {
            Debug.LogError("---------- Window Error! Window: " + this.GetType().Name + " -- T: " + typeof(T).Name);
        }
    }

    public static T Instance { get { return _Instance; } }

    protected override void OnAutoSetUIProperty()
    {
        Debug.LogWarning(" ------ OnAutoSetUIProperty  -----  Type: " + _Instance.GetType().Name);
        AutoSetUIProperty(_Instance);
    }
}
