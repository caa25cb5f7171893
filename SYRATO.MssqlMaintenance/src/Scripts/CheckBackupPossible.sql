-- Gibt in der Spalte ErrorText den Grund zurück, aus dem keine Sicherung des gegebenen Typs möglich ist (NULL: kein Grund bekannt).
-- Datenbankname und Sicherungstyp setzt der Aufrufer in die beiden SET-Zeilen ein.
DECLARE @CurrentDatabaseName nvarchar(max)
DECLARE @CurrentBackupType nvarchar(max)
DECLARE @ErrorText nvarchar(max)
SET @CurrentDatabaseName = 'VCS_DSGVO';
set @CurrentBackupType = 'LOG'

IF NOT EXISTS (SELECT 1 FROM sys.databases WHERE [name] = @CurrentDatabaseName)
    SET @ErrorText = N'Die Datenbank ''' + @CurrentDatabaseName + N''' existiert nicht.'
ELSE IF @CurrentBackupType = 'LOG' AND EXISTS (SELECT 1 FROM sys.databases WHERE [name] = @CurrentDatabaseName AND recovery_model = 3)
    SET @ErrorText = N'Die Datenbank ''' + @CurrentDatabaseName + N''' hat das Wiederherstellungsmodell SIMPLE, eine Transaktionsprotokollsicherung ist nicht möglich.'
ELSE IF @CurrentBackupType IN ('DIFF', 'LOG') AND NOT EXISTS (SELECT 1 FROM msdb.dbo.backupset WHERE database_name = @CurrentDatabaseName AND type = 'D' AND is_copy_only = 0)
    SET @ErrorText = N'Für die Datenbank ''' + @CurrentDatabaseName + N''' existiert keine Vollsicherung als Basis.'

SELECT @ErrorText AS ErrorText
