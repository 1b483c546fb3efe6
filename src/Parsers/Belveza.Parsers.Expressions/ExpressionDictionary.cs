using System;
using System.Collections.Generic;

namespace Belveza.Parsers.Expressions
{
    /// <summary>
    /// The values of an expression's placeholders, such as "{Name}" or "{$DocFileName}", by placeholder.
    /// </summary>
    [Serializable]
    public class ExpressionDictionary : Dictionary<string, object>
    {
    }
}
