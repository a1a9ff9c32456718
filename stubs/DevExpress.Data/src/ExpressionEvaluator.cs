// Stand-in for DevExpress.Data's ExpressionEvaluator (DevExpress.Data.Filtering.Helpers): evaluates a
// criteria against an object whose properties the given descriptors read; [Name] is the descriptor of
// that name (an unknown name fails the evaluation). Evaluation is NCalc's; the criteria functions IsNullOrEmpty, Contains, StartsWith,
// EndsWith and Iif are added.
using System;
using System.ComponentModel;
using NCalc;
using NCalc.Handlers;

namespace DevExpress.Data.Filtering.Helpers
{
    public class ExpressionEvaluator
    {
        private readonly PropertyDescriptorCollection properties;

        private readonly CriteriaOperator criteria;

        public ExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria)
        {
            this.properties = properties;
            this.criteria = criteria;
        }

        public object Evaluate(object component)
        {
            var expression = new Expression(this.criteria.Expression, ExpressionOptions.AllowNullParameter | ExpressionOptions.IgnoreCaseAtBuiltInFunctions);
            foreach (PropertyDescriptor property in this.properties)
            {
                expression.Parameters[property.Name] = property.GetValue(component);
            }

            expression.Functions["IsNullOrEmpty"] = f => string.IsNullOrEmpty(Text(f, 0));
            expression.Functions["Contains"] = f => Text(f, 0)?.Contains(Text(f, 1) ?? string.Empty) == true;
            expression.Functions["StartsWith"] = f => Text(f, 0)?.StartsWith(Text(f, 1) ?? string.Empty, StringComparison.Ordinal) == true;
            expression.Functions["EndsWith"] = f => Text(f, 0)?.EndsWith(Text(f, 1) ?? string.Empty, StringComparison.Ordinal) == true;
            expression.Functions["Iif"] = f => Convert.ToBoolean(f.Evaluate(0)) ? f.Evaluate(1) : f.Evaluate(2);
            return expression.Evaluate();
        }

        private static string Text(FunctionData f, int index) => f.Evaluate(index)?.ToString();
    }
}
