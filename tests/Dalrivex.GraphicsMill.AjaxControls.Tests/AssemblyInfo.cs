// libgdiplus, which draws under Mono, is not safe for drawing from several threads at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
