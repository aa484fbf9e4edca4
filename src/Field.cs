/*
 * Describes a single property change for ActionWriter.AppendUpdate. Field takes a lambda naming
 * the property, plus its old and new values, and stores them under "prop", "before" and "after".
 * FieldHelper pulls the member or method name out of the lambda and converts it to underscore
 * case, so x => x.DiamondBought becomes "diamond_bought".
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Linq.Expressions;

public class Field<TData, TMember> : IField
{

    /// <summary>
    /// Built once in the constructor; ToDict returns this same instance.
    /// </summary>
    Dictionary<string, object> dict = new Dictionary<string, object>();

    public Field(Expression<Func<TData, object>> expression, TMember before, TMember after)
    {
        var name = FieldHelper.ToUnderscoreCase(FieldHelper.GetMemberName(expression));
        dict.Add("prop", name);
        dict.Add("before", before);
        dict.Add("after", after);
    }

    public Dictionary<string, object> ToDict()
    {
        return dict;
    }
}


public static class FieldHelper
{
    private static string GetMemberName(Expression expression)
    {
        if (expression == null)
        {
            throw new ArgumentException("The expression cannot be null.");
        }

        if (expression is MemberExpression)
        {
            var memberExpression = (MemberExpression)expression;
            return memberExpression.Member.Name;
        }

        if (expression is MethodCallExpression)
        {
            var methodCallExpression = (MethodCallExpression)expression;
            return methodCallExpression.Method.Name;
        }

        // A value-type member returned as object arrives wrapped in a Convert node, which the
        // overload below unwraps.
        if (expression is UnaryExpression)
        {
            var unaryExpression = (UnaryExpression)expression;
            return GetMemberName(unaryExpression);
        }

        throw new ArgumentException("Invalid expression");
    }

    private static string GetMemberName(UnaryExpression unaryExpression)
    {
        if (unaryExpression.Operand is MethodCallExpression)
        {
            var methodExpression = (MethodCallExpression)unaryExpression.Operand;
            return methodExpression.Method.Name;
        }
        // An operand that is neither a method call nor a member access throws InvalidCastException
        // here.
        return ((MemberExpression)unaryExpression.Operand).Member.Name;
    }

    public static string GetMemberName<T>(Expression<Func<T, object>> expression)
    {
        if (expression == null)
        {
            throw new ArgumentException("The expression cannot be null.");
        }
        return GetMemberName(expression.Body);
    }

    public static string GetMemberName<T>(Expression<Action<T>> expression)
    {
        if (expression == null)
        {
            throw new ArgumentException("The expression cannot be null.");
        }
        return GetMemberName(expression.Body);
    }

    /// <summary>
    /// Lower-cases the first character and puts an underscore before each later capital:
    /// "DiamondBought" gives "diamond_bought", and "ID" gives "i_d". An empty string throws at
    /// input[0].
    /// </summary>
    public static string ToUnderscoreCase(string input)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(char.ToLower(input [0]));
        for (int i = 1; i < input.Length; i++)
        {
            char c = input [i];
            if (char.IsUpper(c))
            {
                sb.Append('_');
                sb.Append(char.ToLower(c));
            } else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
}
