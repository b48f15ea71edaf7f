// ReSharper disable All
using System;

namespace JetBrains.Annotations
{
  /// <summary>
  /// Specify the details of implicitly used symbol when it is marked <seealso cref="MeansImplicitUseAttribute"/>
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    Default                                  = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>Only entity marked with attribute considered used</summary>
    Access                                   = 1,
    /// <summary>Indicates implicit assignment to a member</summary>
    Assign                                   = 2,
    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>Indicates implicit instantiation of a type</summary>
    InstantiatedNoFixedConstructorSignature  = 8,
  }
}

namespace JetBrains.Annotations
{
  /// <summary>
  /// Specify what is considered to be used implicitly when marked with <seealso cref="MeansImplicitUseAttribute"/> or <seealso cref="UsedImplicitlyAttribute"/>
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default                                   = Itself,
    Itself                                    = 1,
    Members                                   = 2,
    /// <summary>Members of entity marked with this attribute are considered used</summary>
    WithMembers                               = Itself | Members
  }
}

// ReSharper restore All
