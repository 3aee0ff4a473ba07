/*
 * Holds an element together with the type of link it has.
 */
using Dorrimex.Enums;
using System;
using System.Dynamic;

namespace Dorrimex.Core
{
  internal class Link
  {
    public Link(ElementBase element, LinkType type)
    {
      this.Element = element;
      this.Type = type;
    }

    public ElementBase Element { get; }

    public LinkType Type { get; }
  }
}
