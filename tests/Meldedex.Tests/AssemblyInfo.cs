// The services under test share static state (DbContext.Instance, MeldedexService, the logger).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
