using Xunit;

// The engine stand-in keeps its scene in statics: tests run one at a time, each from FrameLoop.Reset().
[assembly: CollectionBehavior(DisableTestParallelization = true)]
