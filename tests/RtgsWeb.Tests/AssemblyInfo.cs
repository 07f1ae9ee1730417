using Xunit;

// The web tests share one running site and one database: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
