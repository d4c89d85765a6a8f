using System.Diagnostics.CodeAnalysis;
[assembly: SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Scope="module", Justification="Code Analysis doesn't like partial class splits of *Helper and *Service classes.")]
