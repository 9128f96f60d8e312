/*
 * Each method forwards a single reflection call to the matching Type, MethodInfo, PropertyInfo,
 * FieldInfo or ParameterInfo member and adds no checks or caching, so exceptions and null results
 * pass straight to the caller. Instance is created lazily on first read, though every other member
 * is static.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Utility class to provide compatibility between different .Net targets.  The functionality of this class should match the FFReflection class that is created inside of the 
/// .Net project for the target framework
/// </summary>
public class FFReflection 
{
	private static FFReflection s_Instance = null;
	public static FFReflection Instance { get {
			if (s_Instance == null)
				s_Instance = new FFReflection();
			return s_Instance;
		} }


	/// <summary>
	/// Type.GetMethod by name alone returns null for a missing method and throws
	/// AmbiguousMatchException when the type has overloads of that name.
	/// </summary>
	public static MethodInfo GetMethod(System.Type t, string methodName) 
	{
		return t.GetMethod(methodName);
	}
	
	public static bool IsSubclassOf( System.Type subClass, System.Type baseClass )
	{
		return subClass.IsSubclassOf( baseClass );
	}
	
	/// <summary>
	/// A missing method gives a null MethodInfo.
	/// </summary>
	public static Delegate CreateDelegate(Type objectType, string methodName, Type delegateType, bool throwOnBindFailure)
	{
		// The same name-only lookup applies here, so a method with overloads cannot be bound
		// through this helper.
		MethodInfo methodInfo = objectType.GetMethod(methodName);
		// When throwOnBindFailure is false, a failed bind returns null.
		return Delegate.CreateDelegate(delegateType, methodInfo, throwOnBindFailure);
	}
	
	public static MethodInfo GetMethodInfo(Delegate d)
	{
		return d.Method;
	}

    public static object GetRawDefaultValue( ParameterInfo argType )
    {
        // RawDefaultValue gives DBNull.Value when the parameter has no default.
        return argType.RawDefaultValue;
    }

    public static ConstructorInfo[] GetConstructors( Type t )
    {
        // Without binding flags only public instance constructors are returned.
        return t.GetConstructors();
    }

    public static object[] GetCustomAttributes(Type t)
    {
        // inherit is false, so attributes declared on base classes are left out.
        return GetCustomAttributes(t, false);
    }

    public static object[] GetCustomAttributes(Type t, bool inherit)
    {
        return t.GetCustomAttributes(inherit);
    }

    public static object[] GetCustomAttributes(PropertyInfo pi, bool inherit)
    {
        return pi.GetCustomAttributes(inherit);
    }

    public static object[] GetCustomAttributes(ParameterInfo pi, bool inherit)
    {
        return pi.GetCustomAttributes(inherit);
    }

    public static object[] GetCustomAttributes(FieldInfo fi, bool inherit)
    {
        return fi.GetCustomAttributes(inherit);
    }
	
	public static object[] GetCustomAttributes(MethodInfo mi, bool inherit)
	{
		return mi.GetCustomAttributes(inherit);
	}

    public static object[] GetCustomAttributes(MethodInfo mi, Type t, bool inherit)
    {
        return mi.GetCustomAttributes(t, inherit);
    }

    public static EventInfo[] GetEvents(Type t, BindingFlags flags)
    {
        return t.GetEvents(flags);
    }

    public static FieldInfo[] GetFields(Type t)
    {
        // Without binding flags only public fields are returned.
        return t.GetFields();
    }

    public static FieldInfo[] GetFields(Type t, BindingFlags flags)
    {
        return t.GetFields(flags);
    }

    public static PropertyInfo[] GetProperties(Type t, BindingFlags flags)
    {
        return t.GetProperties(flags);
    }

    public static MethodInfo[] GetMethods(Type t, BindingFlags flags)
    {
        return t.GetMethods(flags);
    }

    public static PropertyInfo GetProperty(Type t, string propertyName)
    {
        return t.GetProperty(propertyName);
    }

    public static bool IsAssignableFrom(Type toType, Type fromType)
    {
        return toType.IsAssignableFrom(fromType);
    }

    public static bool IsAssignableFrom(ParameterInfo toParamType, Type fromType)
    {
        // Tests against the parameter's declared type, e.g. a parameter of type object accepts any
        // fromType.
        return toParamType.ParameterType.IsAssignableFrom(fromType);
    }
}
