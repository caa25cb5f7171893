-- Neuer Mitarbeiter (Staff ohne StafNoResponsibleForJob und StafTCSEmployeeGUI)
INSERT INTO Staff (StafStaffID, StafCompId, StafShortName, StafStaffNr, StafStaffFunction, StafStaffArea, StafSection, StafActive, StafPhone, Stafemail, StafCalRightsRead, StafCalRightsWrite, CreateDate, CreateBy, ChangeDate, ChangeBy, RecordID)
VALUES (@staffId, @compId, @name, @persNo, @function, @area, @section, @activ, @phone, @mail, @read, @write, @mDate, @user, @mDate, @user, @recordId)
