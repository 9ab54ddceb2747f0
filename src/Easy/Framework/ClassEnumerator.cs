/*
 * Scans every type in an assembly once, at construction, keeping those that match the interface
 * (any type when it is null), are concrete unless abstract types are allowed, and carry the
 * attribute.
 */
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Easy.Framework
{
    public class ClassEnumerator
    {

        List<Type> results = new List<Type>();
        public ClassEnumerator(Type InAttributeType, Type InInterfaceType, Assembly InAssembly, bool bIgnoreAbstract = true, bool bInInheritAttribute = false)
        {

            Type[] CheckClasses = InAssembly.GetTypes();
            if (CheckClasses != null)
            {
                foreach (Type InClass in CheckClasses)
                {
                    // IsAssignableFrom is also true for the interface itself; it is dropped only
                    // because interfaces count as abstract when bIgnoreAbstract is true.
                    if (InInterfaceType == null || InInterfaceType.IsAssignableFrom(InClass))
                    {
                        if (bIgnoreAbstract == false || (bIgnoreAbstract && InClass.IsAbstract == false))
                        {
                            if (InClass.GetCustomAttributes(InAttributeType, bInInheritAttribute).Length > 0)
                            {
                                results.Add(InClass);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, so a caller that changes it changes the results.
        /// </summary>
        public List<Type> Results { get { return results; } }

    }

}
