/*
 * Marks a handler class so assembly scanning registers it as a decorator, sorted by Order.
 */
using System;

namespace SYRATO.CQRS.ContainerExtensions.Attributes
{
    public class HandlerDecoratorAttribute : Attribute
    {
        public int Order { get; set; }
    }
}
