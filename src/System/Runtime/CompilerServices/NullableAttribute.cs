#pragma warning disable IDE0040, RS0016
namespace System.Runtime.CompilerServices {
    [global::System.AttributeUsage(
        global::System.AttributeTargets.Class |
        global::System.AttributeTargets.Event |
        global::System.AttributeTargets.Field |
        global::System.AttributeTargets.GenericParameter |
        global::System.AttributeTargets.Parameter |
        global::System.AttributeTargets.Property |
        global::System.AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
#if !SYSTEM_RUNTIME_COMPILERSERVICES_NULLABLEATTRIBUTE_PUBLIC
    [global::Microsoft.CodeAnalysis.EmbeddedAttribute]
    internal
#else
#pragma warning restore IDE0040, RS0016
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
#endif
    sealed class NullableAttribute : global::System.Attribute {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte b)
        {
            NullableFlags = new[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            this.NullableFlags = b;
        }
    }
}
