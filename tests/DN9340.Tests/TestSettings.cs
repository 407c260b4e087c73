// The units, the protocol manager, the meter timer and the fast-nav window are shared per process:
// test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
