/*
 * Builds a Dapper type map for T from two maps handed to FallbackTypeMapper in this order: one
 * that binds a column to the property whose [Column] attribute name equals it, then Dapper's
 * default map for T.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Dapper;

namespace BrilaTix.DbServices.Dapper
{
    public class ColumnAttributeTypeMapper<T> : FallbackTypeMapper
    {
        public ColumnAttributeTypeMapper()
          : base(new SqlMapper.ITypeMap[]
          {
                new CustomPropertyTypeMap(typeof(T),
                    (type, columnName) =>
                        type.GetProperties().FirstOrDefault(prop =>
                            prop.GetCustomAttributes(false)
                                .OfType<ColumnAttribute>()
                                .Any(attr => attr.Name == columnName))),
                new DefaultTypeMap(typeof(T))
          })
        {}
    }
}
