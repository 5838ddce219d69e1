// Starts the SalesPoint stand-in (see SalesPointServer.cs).
SalesPoint.StandIn.SalesPointServer.Build(args).Run();
