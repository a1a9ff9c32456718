namespace System.Runtime.CompilerServices
{
  using System;

  /// <summary>
  /// Workaround for c# 9.0 missing type in .NET Standard 2.* 
  /// </summary>
  [AttributeUsage(
      AttributeTargets.Class |
      AttributeTargets.Event |
      AttributeTargets.Field |
      AttributeTargets.GenericParameter |
      AttributeTargets.Parameter |
      AttributeTargets.Property |
      AttributeTargets.ReturnValue,
      AllowMultiple = false,
      Inherited = false)]
  internal sealed class NullableAttribute : Attribute
  {
    /// <summary>
    /// Holds one flag or a flag array for the compiler's nullable metadata.
    /// </summary>
    public readonly byte[] NullableFlags;

    public NullableAttribute(byte flag)
    {
      this.NullableFlags = new byte[] { flag };
    }

    public NullableAttribute(byte[] flags)
    {
      // The array is stored as passed, without a copy.
      this.NullableFlags = flags;
    }
  }
}


namespace System.Runtime.CompilerServices
{
  using System;

  /// <summary>
  /// Workaround for c# 9.0 missing type in .NET Standard 2.* 
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Class |
    AttributeTargets.Delegate |
    AttributeTargets.Interface |
    AttributeTargets.Method |
    AttributeTargets.Struct,
    AllowMultiple = false,
    Inherited = false)]
  internal sealed class NullableContextAttribute : Attribute
  {
    /// <summary>
    /// Internal flag for enabling nullable annotations
    /// </summary>
    public readonly byte Flag;

    public NullableContextAttribute(byte flag)
    {
      // A single flag sets the default nullability for the annotated scope.
      this.Flag = flag;
    }
  }
}

namespace Microsoft.CodeAnalysis
{
  using System;

  /// <summary>
  /// Dummy attribute to make compiler available to emit the <see cref="System.Runtime.CompilerServices.NullableAttribute"/> and <see cref="System.Runtime.CompilerServices.NullableContextAttribute"/> types.
  /// </summary>
  internal sealed class EmbeddedAttribute : Attribute
  {
    /// <summary>
    /// Marks the polyfill attributes as local to this assembly, so they do not clash with framework
    /// types.
    /// </summary>
    public EmbeddedAttribute()
    {
    }
  }
}
