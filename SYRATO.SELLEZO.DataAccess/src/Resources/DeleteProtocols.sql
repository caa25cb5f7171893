-- Deletes the protocol entries that are older than one year.
DELETE FROM sellezo.Protocol WHERE TimeStamp < GETDATE() - 365;
