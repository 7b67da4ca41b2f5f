/*
 * Chains several Dapper type maps so that, for each lookup, the first map in the sequence to give
 * a non-null answer wins. Null comes back if no map answers or the sequence is empty.
 */
using System.Reflection;
using Dapper;

namespace BrilaTix.DbServices.Dapper;

public class FallbackTypeMapper : SqlMapper.ITypeMap
{
    private readonly IEnumerable<SqlMapper.ITypeMap> _mappers;

    public FallbackTypeMapper(IEnumerable<SqlMapper.ITypeMap> mappers)
    {
        _mappers = mappers;
    }

    public SqlMapper.IMemberMap GetMember(string columnName)
    {
        // A mapper that throws NotImplementedException here is skipped instead of failing the
        // lookup. For example, with [A, B], if A throws or returns null for a column, B is asked.
        // The three other lookups do not catch exceptions.
        foreach (var mapper in _mappers)
            try
            {
                var result = mapper.GetMember(columnName);
                if (result != null)
                {
                    return result;
                }
            }
            catch (NotImplementedException)
            {
            }

        return null;
    }

    public ConstructorInfo FindExplicitConstructor()
    {
        return _mappers
            .Select(mapper => mapper.FindExplicitConstructor())
            .FirstOrDefault(result => result != null);
    }

    public ConstructorInfo FindConstructor(string[] names, Type[] types)
    {
        return _mappers
            .Select(mapper => mapper.FindConstructor(names, types))
            .FirstOrDefault(result => result != null);
    }

    public SqlMapper.IMemberMap GetConstructorParameter(ConstructorInfo constructor, string columnName)
    {
        return _mappers
            .Select(mapper => mapper.GetConstructorParameter(constructor, columnName))
            .FirstOrDefault(result => result != null);
    }
}
