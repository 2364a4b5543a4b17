// Velveno.Server: the stand-in for the identity API and the hunter API that the app and the
// 003/004 client libraries talk to (the real services cannot be reached here). One process,
// in-memory state. Usage: dotnet run --project stubs/Velveno.Server -- [--urls URL] [--seed FILE]
Velveno.Server.ServerApp.Build(args).Run();
