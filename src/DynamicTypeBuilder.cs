/*
 * Creates classes at run time in one shared in-memory module. CreateType derives a named public
 * class from a base type, CreateProperty adds field-backed read-write properties, and the
 * CreateAttribute overloads attach custom attributes to a type or a property. Members and
 * attributes go on the returned TypeBuilder before the caller calls its CreateType, after which
 * the type can no longer change.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

/// <summary>
/// Builds types at run time: a class derived from a model, with added properties and attributes.
/// </summary>
public static class DynamicTypeBuilder
{
    /// <summary>
    /// One module serves the whole process. AssemblyBuilderAccess.Run keeps its types in memory
    /// only, and defining a type whose name is already in the module makes DefineType throw.
    /// </summary>
    private static readonly ModuleBuilder s_Module = AppDomain.CurrentDomain
        .DefineDynamicAssembly(new AssemblyName("Welrotec.DynamicTypes"), AssemblyBuilderAccess.Run)
        .DefineDynamicModule("Welrotec.DynamicTypes");

    /// <summary>
    /// A public class of the name, derived from the base type, with the base type's parameterless constructor.
    /// </summary>
    public static TypeBuilder CreateType(string name, Type baseType)
    {
        // Type definition is serialised because every caller shares this one module.
        lock (s_Module)
        {
            TypeBuilder builder = s_Module.DefineType(name, TypeAttributes.Public | TypeAttributes.Class, baseType);
            // The new constructor calls the base type's parameterless constructor, so a base type
            // without one makes this throw.
            builder.DefineDefaultConstructor(MethodAttributes.Public);
            return builder;
        }
    }

    /// <summary>
    /// A public read-write property, with a field that holds its value.
    /// </summary>
    public static PropertyBuilder CreateProperty(this TypeBuilder builder, string name, Type propertyType)
    {
        // For a name of Total this defines the field m_Total and the methods get_Total and
        // set_Total.
        FieldBuilder field = builder.DefineField("m_" + name, propertyType, FieldAttributes.Private);
        PropertyBuilder property = builder.DefineProperty(name, PropertyAttributes.None, propertyType, null);
        const MethodAttributes accessorAttributes = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

        MethodBuilder getter = builder.DefineMethod("get_" + name, accessorAttributes, propertyType, Type.EmptyTypes);
        ILGenerator il = getter.GetILGenerator();
        // The getter loads this, reads the field and returns it.
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, field);
        il.Emit(OpCodes.Ret);

        MethodBuilder setter = builder.DefineMethod("set_" + name, accessorAttributes, null, new[] { propertyType });
        il = setter.GetILGenerator();
        // The setter loads this and the new value, then stores the value in the field.
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Stfld, field);
        il.Emit(OpCodes.Ret);

        // Without these two calls the property would have neither a get nor a set accessor.
        property.SetGetMethod(getter);
        property.SetSetMethod(setter);
        return property;
    }

    public static void CreateAttribute(this TypeBuilder builder, Type attributeType, object[] constructorArgs = null, PropertyInfo[] namedProperties = null, object[] propertyValues = null)
    {
        builder.SetCustomAttribute(CreateAttributeBuilder(attributeType, constructorArgs, namedProperties, propertyValues));
    }

    public static void CreateAttribute(this PropertyBuilder builder, Type attributeType, object[] constructorArgs = null, PropertyInfo[] namedProperties = null, object[] propertyValues = null)
    {
        builder.SetCustomAttribute(CreateAttributeBuilder(attributeType, constructorArgs, namedProperties, propertyValues));
    }

    private static CustomAttributeBuilder CreateAttributeBuilder(Type attributeType, object[] constructorArgs, PropertyInfo[] namedProperties, object[] propertyValues)
    {
        object[] args = constructorArgs ?? new object[0];
        // This picks the first public constructor that has as many parameters as there are
        // arguments and where each argument is an instance of its parameter's type, or is null for
        // a reference-type parameter. Arguments { "x", 5 } match (string, int), but null never
        // matches an int. If no constructor matches, First throws.
        ConstructorInfo constructor = attributeType.GetConstructors().First(c =>
        {
            ParameterInfo[] parameters = c.GetParameters();
            return parameters.Length == args.Length && parameters.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok);
        });
        // Null named lists become empty arrays, and the named properties and their values must
        // pair up one to one.
        return new CustomAttributeBuilder(constructor, args, namedProperties ?? new PropertyInfo[0], propertyValues ?? new object[0]);
    }
}
