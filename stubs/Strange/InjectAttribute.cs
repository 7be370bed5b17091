// Stand-in for StrangeIoC: marks a property the injection binder fills.
using System;

public class InjectAttribute : Attribute
{
}
