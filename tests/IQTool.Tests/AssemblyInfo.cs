using Xunit;

// ActiveLogger and the settings are static: tests that touch them must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
