-- Neuer Mitarbeiter (Staff mit StafNoResponsibleForJob und StafTCSEmployeeGUI)
INSERT INTO Staff (StafStaffID, StafCompId, StafShortName, StafStaffNr, StafStaffFunction, StafStaffArea, StafSection, StafActive, StafPhone, Stafemail, StafCalRightsRead, StafCalRightsWrite, StafNoResponsibleForJob, StafTCSEmployeeGUI, CreateDate, CreateBy, ChangeDate, ChangeBy, RecordID)
VALUES (@staffId, @compId, @name, @persNo, @function, @area, @section, @activ, @phone, @mail, @read, @write, @noResp, @tcsRef, @mDate, @user, @mDate, @user, @recordId)
