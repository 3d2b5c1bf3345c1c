/*
 * Type description provider that reports TBase as the reflection type of TAbstract and creates a
 * TBase whenever a TAbstract instance is requested through TypeDescriptor, so an abstract control
 * can still be instantiated.
 */
using System;
using System.ComponentModel;

namespace CloudWorx.UIDialog.BaseForms;
public class AbstractControlDescriptionProvider<TAbstract, TBase> : TypeDescriptionProvider
{
    /// <summary>
    /// Chaining to the provider already registered for TAbstract leaves every other type's requests
    /// as they were.
    /// </summary>
    public AbstractControlDescriptionProvider()
        : base(TypeDescriptor.GetProvider(typeof(TAbstract)))
    { }

    public override Type GetReflectionType(Type objectType, object instance)
    {      
        if (objectType == typeof(TAbstract)) 
        {      
            return typeof(TBase);         
        }
        return base.GetReflectionType(objectType, instance);
    }

    public override object CreateInstance(IServiceProvider provider, Type objectType, Type[] argTypes, object[] args)
    {
        if (objectType == typeof(TAbstract))
        {
            objectType = typeof(TBase);
        }
        return base.CreateInstance(provider, objectType, argTypes, args);
    }
}
