using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE0040, RS0016, RS0041
namespace Microsoft.CodeAnalysis {
#if !MICROSOFT_CODEANALYSIS_EMBEDDEDATTRIBUTE_PUBLIC
    internal
#else
#pragma warning restore IDE0040, RS0016, RS0041
    [ExcludeFromCodeCoverage]
#endif
    sealed class EmbeddedAttribute : global::System.Attribute {
    }
}
