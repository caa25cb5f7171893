-- Protokolltabelle der SQL-Server-Wartung (LoggingHandler); "USE [master]" ersetzt der Aufrufer durch die Wartungsdatenbank.
USE [master]
GO
IF OBJECT_ID(N'[dbo].[ErrorLog]', N'U') IS NULL
CREATE TABLE [dbo].[ErrorLog] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DatabaseName] nvarchar(250) NULL,
    [Message] nvarchar(max) NULL,
    [Time] datetime NOT NULL,
    [Type] int NOT NULL)
GO
