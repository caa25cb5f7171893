-- SQL-Server-Wartung in ihrer einfachsten Form: die Tabelle CommandLog und die Prozeduren DatabaseBackup,
-- DatabaseIntegrityCheck und IndexOptimize mit den Parametern, die SYRATO.MssqlMaintenance übergibt.
-- Das Skript wird bei jeder Vorbereitung erneut ausgeführt; "USE [master]" ersetzt der Aufrufer durch die Wartungsdatenbank.
USE [master]
GO
IF OBJECT_ID(N'[dbo].[CommandLog]', N'U') IS NULL
CREATE TABLE [dbo].[CommandLog] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DatabaseName] nvarchar(128) NULL,
    [CommandType] nvarchar(60) NOT NULL,
    [Command] nvarchar(max) NOT NULL,
    [StartTime] datetime NOT NULL,
    [EndTime] datetime NULL)
GO
IF OBJECT_ID(N'[dbo].[DatabaseBackup]', N'P') IS NOT NULL DROP PROCEDURE [dbo].[DatabaseBackup]
GO
CREATE PROCEDURE [dbo].[DatabaseBackup]
    @Databases nvarchar(max),
    @Directory nvarchar(max) = NULL,
    @BackupType nvarchar(max),
    @Verify nvarchar(max) = 'N',
    @CheckSum nvarchar(max) = 'N',
    @LogToTable nvarchar(max) = 'N',
    @ChangeBackupType nvarchar(max) = 'N',
    @CleanupTime int = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @File nvarchar(max), @Command nvarchar(max), @StartTime datetime, @CleanupDate datetime

    -- Ohne Verzeichnis gilt das Standard-Sicherungsverzeichnis der Instanz.
    IF @Directory IS NULL
        EXEC master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory', @Directory OUTPUT

    -- Ohne Vollsicherung als Basis, bzw. im Wiederherstellungsmodell SIMPLE, wird aus DIFF oder LOG eine Vollsicherung.
    IF @ChangeBackupType = 'Y' AND @BackupType IN ('DIFF', 'LOG')
       AND NOT EXISTS (SELECT 1 FROM msdb.dbo.backupset WHERE database_name = @Databases AND type = 'D' AND is_copy_only = 0)
        SET @BackupType = 'FULL'
    IF @ChangeBackupType = 'Y' AND @BackupType = 'LOG'
       AND EXISTS (SELECT 1 FROM sys.databases WHERE [name] = @Databases AND recovery_model = 3)
        SET @BackupType = 'FULL'

    SET @File = @Directory + N'\' + @Databases + N'_' + @BackupType + N'_'
        + REPLACE(REPLACE(REPLACE(CONVERT(nvarchar(19), GETDATE(), 120), N'-', N''), N' ', N'_'), N':', N'')
        + CASE WHEN @BackupType = 'LOG' THEN N'.trn' ELSE N'.bak' END
    SET @Command = CASE WHEN @BackupType = 'LOG' THEN N'BACKUP LOG ' ELSE N'BACKUP DATABASE ' END + QUOTENAME(@Databases)
        + N' TO DISK = N''' + REPLACE(@File, N'''', N'''''') + N''' WITH '
        + CASE WHEN @BackupType = 'DIFF' THEN N'DIFFERENTIAL, ' ELSE N'' END
        + CASE WHEN @CheckSum = 'Y' THEN N'CHECKSUM' ELSE N'NO_CHECKSUM' END

    SET @StartTime = GETDATE()
    EXEC (@Command)
    IF @LogToTable = 'Y'
        INSERT INTO [dbo].[CommandLog] ([DatabaseName], [CommandType], [Command], [StartTime], [EndTime])
        VALUES (@Databases, CASE WHEN @BackupType = 'LOG' THEN N'BACKUP_LOG' ELSE N'BACKUP_DATABASE' END, @Command, @StartTime, GETDATE())

    IF @Verify = 'Y'
    BEGIN
        SET @Command = N'RESTORE VERIFYONLY FROM DISK = N''' + REPLACE(@File, N'''', N'''''') + N''''
        EXEC (@Command)
    END

    -- Sicherungsdateien dieses Typs, die älter als @CleanupTime Stunden sind, werden gelöscht.
    IF @CleanupTime IS NOT NULL
    BEGIN
        SET @CleanupDate = DATEADD(hh, -@CleanupTime, GETDATE())
        IF @BackupType = 'LOG'
            EXEC master.dbo.xp_delete_file 0, @Directory, N'trn', @CleanupDate, 0
        ELSE
            EXEC master.dbo.xp_delete_file 0, @Directory, N'bak', @CleanupDate, 0
    END
END
GO
IF OBJECT_ID(N'[dbo].[DatabaseIntegrityCheck]', N'P') IS NOT NULL DROP PROCEDURE [dbo].[DatabaseIntegrityCheck]
GO
CREATE PROCEDURE [dbo].[DatabaseIntegrityCheck]
    @Databases nvarchar(max),
    @CheckCommands nvarchar(max) = 'CHECKDB',
    @LogToTable nvarchar(max) = 'N'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Command nvarchar(max), @StartTime datetime

    SET @Command = N'DBCC CHECKDB (' + QUOTENAME(@Databases) + N') WITH NO_INFOMSGS'
    SET @StartTime = GETDATE()
    EXEC (@Command)
    IF @LogToTable = 'Y'
        INSERT INTO [dbo].[CommandLog] ([DatabaseName], [CommandType], [Command], [StartTime], [EndTime])
        VALUES (@Databases, N'DBCC_CHECKDB', @Command, @StartTime, GETDATE())
END
GO
IF OBJECT_ID(N'[dbo].[IndexOptimize]', N'P') IS NOT NULL DROP PROCEDURE [dbo].[IndexOptimize]
GO
CREATE PROCEDURE [dbo].[IndexOptimize]
    @Databases nvarchar(max),
    @FragmentationMedium nvarchar(max) = 'INDEX_REORGANIZE',
    @FragmentationHigh nvarchar(max) = 'INDEX_REBUILD_OFFLINE',
    @UpdateStatistics nvarchar(max) = NULL,
    @OnlyModifiedStatistics nvarchar(max) = 'N',
    @LogToTable nvarchar(max) = 'N'
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Command nvarchar(max), @StartTime datetime

    -- Ohne Aktionen für fragmentierte Indizes werden nur die Statistiken aktualisiert.
    SET @Command = N'USE ' + QUOTENAME(@Databases) + N'; '
        + CASE WHEN @FragmentationMedium IS NOT NULL OR @FragmentationHigh IS NOT NULL
               THEN N'EXEC sp_MSforeachtable N''ALTER INDEX ALL ON ? REBUILD''; ' ELSE N'' END
        + CASE WHEN @UpdateStatistics IS NOT NULL
               THEN N'EXEC sp_updatestats' + CASE WHEN @OnlyModifiedStatistics = 'Y' THEN N'' ELSE N' @resample = ''resample''' END
               ELSE N'' END
    SET @StartTime = GETDATE()
    EXEC (@Command)
    IF @LogToTable = 'Y'
        INSERT INTO [dbo].[CommandLog] ([DatabaseName], [CommandType], [Command], [StartTime], [EndTime])
        VALUES (@Databases, N'INDEX_OPTIMIZE', @Command, @StartTime, GETDATE())
END
GO
