-- Neuer Mitarbeiter (Staff mit StafTCSEmployeeGUI)
INSERT INTO Staff (StafStaffID, StafCompId, StafShortName, StafStaffNr, StafStaffFunction, StafStaffArea, StafSection, StafActive, StafPhone, Stafemail, StafCalRightsRead, StafCalRightsWrite, StafTCSEmployeeGUI, CreateDate, CreateBy, ChangeDate, ChangeBy, RecordID)
VALUES (@staffId, @compId, @name, @persNo, @function, @area, @section, @activ, @phone, @mail, @read, @write, @tcsRef, @mDate, @user, @mDate, @user, @recordId)
