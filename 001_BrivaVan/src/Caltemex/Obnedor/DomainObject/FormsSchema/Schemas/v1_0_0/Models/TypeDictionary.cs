/*
 * Maps five field type names to CLR types, and GetSubmissionType looks up one of them.
 */
using System;
using System.Collections.Generic;

namespace Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models
{
    public static class TypeDictionary
    {
        private static IDictionary<string, Type> dict = new Dictionary<string, Type>
        {
            {"bool", typeof(bool)},
            {"date", typeof(DateTime)},
            {"dec2", typeof(double)},
            {"email", typeof(string)},
            {"text", typeof(string)}
        };

        public static Type GetSubmissionType(string fieldtype)
        {
            // TryGetValue leaves type null for unmapped names such as int or pick, while a null
            // name throws ArgumentNullException.
            dict.TryGetValue(fieldtype, out Type type);
            return type;
        }
    }
}
