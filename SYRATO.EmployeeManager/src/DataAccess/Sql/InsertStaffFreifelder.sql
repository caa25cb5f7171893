-- Leerer Freifelder-Datensatz zum neuen Mitarbeiter
INSERT INTO StaffFreifelder (StFrStaffID, StFrCompId, CreateDate, CreateBy, ChangeDate, ChangeBy, RecordID)
VALUES (@staffId, @compId, @mDate, @user, @mDate, @user, @recordId2)
