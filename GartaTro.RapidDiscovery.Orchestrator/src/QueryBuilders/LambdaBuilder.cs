using GartaTro.RapidDiscovery.Orchestrator.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace GartaTro.RapidDiscovery.Orchestrator.QueryBuilders
{
    public class LambdaBuilder : ILambdaBuilder
    {
        /// <summary>
        /// Joins every condition with the filter's single operand, left to right: three conditions
        /// give ((c1 op c2) op c3). The filter needs at least one condition, because Dequeue throws
        /// InvalidOperationException on an empty queue.
        /// </summary>
        public Func<TType, bool> BuildCompositeComparisionLambda<TType>(RapidDiscoveryFilter filter)
        {
            // Set up parameter to filter on (x => x.Something = 8)
            var parameter = Expression.Parameter(typeof(TType), "x");

            // Convert filters into a queue they can be removed from during processing
            var queue = GetFilterConditionsAsQueue(filter);

            // Set up the base comparision from the first element in the queue. As things are pulled out of the queue
            // they are removed.
            Expression composite = BuildStringComparisionExpression<TType>(queue.Dequeue(), parameter);

            // Iterate through the queue and build a single composite lambda to filter with.
            var remaining = queue.Count - 1;
            // remaining is one less than the count after the first dequeue, so the inclusive loop
            // empties the queue. With 3 conditions, count is 2, remaining is 1, and the loop runs
            // twice.
            for (var i = 0; i <= remaining; i++)
            {
                var expression = BuildStringComparisionExpression<TType>(queue.Dequeue(), parameter);
                // Any operand other than And gives Or. Expression.And and Expression.Or on bools
                // do not short-circuit, so every condition is evaluated.
                composite = filter.Operand == RapidDiscoveryFilterLogicalOperand.And ? Expression.And(composite, expression) : Expression.Or(composite, expression);
            }

            // The expression is compiled again on every call.
            return Expression.Lambda<Func<TType, bool>>(composite, parameter).Compile();
        }

        public Expression BuildStringComparisionExpression<TType>(RapidDiscoveryFilterCondition filter, ParameterExpression parameter)
        {
            // If the filter case sensitivity is set then set the argument to a case sensitive test.
            var comparisionType = filter.IsCaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;

            // Setup all the parameters used by the lambda.
            var member = BuildPropertyExpression(parameter, filter.Field);
            // Contains, StartsWith and EndsWith throw ArgumentNullException at evaluation if Value
            // is null. Equals with a null Value returns false.
            var target = Expression.Constant(filter.Value);
            var argument = Expression.Constant(comparisionType);

            Expression expression = null;
            // Selects the (string, StringComparison) overloads of Equals, StartsWith, EndsWith and
            // IndexOf.
            var args = new[] { typeof(string), typeof(StringComparison) };

            // Work out what conditions exists in the filter and build the corresponding expression for that conditions.
            switch (filter.Condition)
            {
                case RapidDiscoveryCondition.Is:
                    expression = BuildStringExpression("Equals", args, member, target, argument);
                    break;
                case RapidDiscoveryCondition.IsNot:
                    expression = BuildStringNegativeExpression("Equals", args, member, target, argument);
                    break;
                case RapidDiscoveryCondition.Contains:
                    expression = GetContainsComparisionExpression(member, methodParams: args, constants: new[] { target, argument });
                    break;
                case RapidDiscoveryCondition.DoesNotContain:
                    // True when IndexOf returns -1.
                    expression = Expression.Not(GetContainsComparisionExpression(member, methodParams: args, constants: new[] { target, argument }));
                    break;
                case RapidDiscoveryCondition.StartsWith:
                    expression = BuildStringExpression("StartsWith", args, member, target, argument);
                    break;
                case RapidDiscoveryCondition.DoesNotStartWith:
                    expression = BuildStringNegativeExpression("StartsWith", args, member, target, argument);
                    break;
                case RapidDiscoveryCondition.EndsWith:
                    expression = BuildStringExpression("EndsWith", args, member, target, argument);
                    break;
                case RapidDiscoveryCondition.DoesNotEndWith:
                    expression = BuildStringNegativeExpression("EndsWith", args, member, target, argument);
                    break;
                default:
                    break;
            }

            return expression;
        }

        private Expression BuildStringExpression(string method, Type[] methodParams, Expression member, params ConstantExpression[] constants)
        {
            return BuildMethodCallbackExpression<string>(method, methodParams, member, constants);
        }

        private Expression BuildStringNegativeExpression(string method, Type[] methodParams, Expression member, params ConstantExpression[] constants)
        {
            return Expression.Not(BuildMethodCallbackExpression<string>(method, methodParams, member, constants));
        }

        private MethodCallExpression BuildMethodCallbackExpression<TType>(string methodName, Type[] methodParams, Expression member, params ConstantExpression[] constants)
        {
            var method = typeof(TType).GetMethod(methodName, methodParams);
            return Expression.Call(member, method, constants);
        }

        // Helper method to build a member access expression ( ex using selector x => x.OperatingSystemName.  "x.OperatingSystemName" is the property expression.)
        private Expression BuildPropertyExpression(ParameterExpression parameter, RapidDiscoveryFilterField field)
        {
            // Wrapping every property in this helper means the string methods are never called on
            // null. A null HostName reads as "" and so matches Is "".
            var convertInstanceToEmptyString = typeof(LambdaPropertyHelper).GetMethod("ConvertNullToEmptyString", BindingFlags.Static | BindingFlags.Public);

            // Have to check the filter field value and base the property expression on the type within the filter.
            // This is so we don't query for a nonexisting property or query again nested properties.
            switch (field)
            {
                case RapidDiscoveryFilterField.HostName:
                    var hostName = Expression.Property(parameter, nameof(RapidDiscoveryDevice.HostName));

                    return
                        Expression.Call(convertInstanceToEmptyString, hostName);
                case RapidDiscoveryFilterField.IpAddress:
                    var ipAddress = Expression.Property(parameter, nameof(RapidDiscoveryDevice.IpAddress));

                    return Expression.Call(
                        convertInstanceToEmptyString, ipAddress);
                case RapidDiscoveryFilterField.OperatingSystem:
                    var os = Expression.Property(parameter, nameof(RapidDiscoveryDevice.OperatingSystemName));

                    return Expression.Call(
                        convertInstanceToEmptyString, os);
                case RapidDiscoveryFilterField.Status:
                    // Reads device.Status.Status with no null guard, so a device with a null
                    // Status throws when the lambda runs.
                    var statusProperty = Expression.Property(parameter, typeof(RapidDiscoveryDevice).GetProperty(nameof(RapidDiscoveryDevice.Status)));
                    statusProperty = Expression.Property(statusProperty, typeof(RapidDiscoveryDeviceStatus).GetProperty(nameof(RapidDiscoveryDeviceStatus.Status)));

                    return GetStatusCallback(statusProperty, parameter);
                // Any unlisted field filters on HostName.
                default:
                    // Return empty string member if property type is unknown.
                    var hostname = Expression.Property(parameter, nameof(RapidDiscoveryDevice.HostName));

                    return
                        Expression.Call(convertInstanceToEmptyString, hostname);
            }
        }

        // Queue the filter conditions so they can be removed from the queue as they are processed.
        private Queue<RapidDiscoveryFilterCondition> GetFilterConditionsAsQueue(RapidDiscoveryFilter filter)
        {
            var queue = new Queue<RapidDiscoveryFilterCondition>();

            foreach (var condition in filter.Conditions)
            {
                queue.Enqueue(condition);
            }

            return queue;
        }

        private MethodCallExpression GetStatusCallback(MemberExpression statusProperty, ParameterExpression parameter)
        {
            var getStatus = typeof(RapidDiscoveryScanStatusHelper).GetMethod("GetStatusText", BindingFlags.Static | BindingFlags.Public);

            // The status text is used as a format string, with the device Source as its only
            // argument. A {0} in the text becomes the source, and any other brace pattern makes
            // Format throw.
            return Expression.Call(typeof(string).GetMethod("Format", new Type[] { typeof(string), typeof(object) }), Expression.Call(getStatus, statusProperty), Expression.Property(parameter, typeof(RapidDiscoveryDevice).GetProperty(nameof(RapidDiscoveryDevice.Source))));
        }

        private Expression GetContainsComparisionExpression(Expression member, Type[] methodParams, params Expression[] constants)
        {
            // On .NET Framework string.Contains has no StringComparison overload, so IndexOf is
            // used instead.
            var indexOf = typeof(string).GetMethod(name: nameof(string.IndexOf), methodParams);
            var result = Expression.Call(member, indexOf, constants);

            // IndexOf returns 0 for an empty search value, so an empty Value matches every device.
            return Expression.GreaterThanOrEqual(result, Expression.Constant(0));
        }
    }
}
