-- Gruppenzugehoerigkeit des Quell-Mitarbeiters fuer den neuen Mitarbeiter
INSERT INTO Staff2StaffGroups (StStGroupID, StStStaffID, StStPresence, StStActive, CreateDate, CreateBy, ChangeDate, ChangeBy, RecordID)
VALUES (@groupId, @staff, @presence, @active, @mDate, @user, @mDate, @user, @recordId)
