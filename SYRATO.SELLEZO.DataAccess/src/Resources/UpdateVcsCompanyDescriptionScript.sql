-- Writes the description and the address of the main company (contact -10) of the VCS database.
UPDATE Company SET CompDescription1 = @companyDescription
FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON Adress.AdreAddrId = Ansprechpartner.AnspAddrId
WHERE (Ansprechpartner.AnspContactID = -10) AND (Ansprechpartner.AnspDied = 0);
UPDATE Adress SET AdreStrasse = @street, AdrePlz = @postalCode, AdreOrt = @city
FROM Company INNER JOIN Adress ON Company.CompAddrID = Adress.AdreAddrId INNER JOIN Ansprechpartner ON Adress.AdreAddrId = Ansprechpartner.AnspAddrId
WHERE (Ansprechpartner.AnspContactID = -10) AND (Ansprechpartner.AnspDied = 0);
