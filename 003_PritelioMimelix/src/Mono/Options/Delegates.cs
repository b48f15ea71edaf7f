using System;
using System.Collections.Generic;

namespace Mono.Options
{
    // An action that operates on two arguments.
    //
    // Although pretty common in other languages (Ruby, Haskell,
    // Squeak etc), there is no general delegate that takes two
    // arguments in .Net (that I can find).
    // 
    // I think this is because in .Net you can always group up
    // pairs of values into a Tuple:
    //
    // http://msdn.microsoft.com/en-us/library/system.tuple_members.aspx
    // http://msdn.microsoft.com/en-us/library/dd387510.aspx
    
    // However, I have chosen to use this custom delegate for
    // consistency with IDictionary's ForEach method found here:
    //
    // http://msdn.microsoft.com/en-us/library/bb549285.aspx
    //
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

}
