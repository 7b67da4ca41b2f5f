/*
 * Converts between nullable longs and database parameters, writing DBNull for null.
 */
using System.Data;
using Dapper;

namespace BrilaTix.DbServices.Dapper;

public class NullableLongHandler : SqlMapper.TypeHandler<long?>
{
    public override void SetValue(IDbDataParameter parameter, long? value)
    {
        if (value != null)
            parameter.Value = value.Value;
        else
            parameter.Value = DBNull.Value;
    }

    public override long? Parse(object value)
    {
        // For example, the string NULL reads as null, while an int 5 becomes 5L.
        if (value is null or DBNull || value.ToString() == "NULL") return null;
        return Convert.ToInt64(value);
    }
}
