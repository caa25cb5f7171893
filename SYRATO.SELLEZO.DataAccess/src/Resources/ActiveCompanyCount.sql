-- Counts the companies of the VCS database whose main contact (-10) is active.
SELECT COUNT(*) FROM Company INNER JOIN Ansprechpartner ON Company.CompAddrID = Ansprechpartner.AnspAddrId
WHERE (Ansprechpartner.AnspContactID = -10) AND (Ansprechpartner.AnspDied = 0);
