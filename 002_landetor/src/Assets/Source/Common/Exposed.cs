/*
 * Memberless marker attribute that can be applied only to fields.
 */
using System;

namespace landetor.Assets.Source.Common
{
    [AttributeUsageAttribute(System.AttributeTargets.Field)]
    public class Exposed : Attribute
    {
    }
}
