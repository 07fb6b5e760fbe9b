-- Riverside Depot (site 502, SIN 100567): its site database as first made; no duty has service
-- delivery here, so it holds the site and its locations, which the location manager edits.
INSERT INTO UPGRADE_HISTORY VALUES (1, 21, 5, 0, at(0));
INSERT INTO ZumeroSites VALUES (502, '100567', 'RD', 'Riverside Depot', '4 Mill Lane', '', 'Bristol', NULL, 'BS1 4DJ', '01170000002',
    'Check the loading bay doors at every call.', 0, 0, 'Riverside Logistics');
INSERT INTO Engagement_Cultures VALUES (1, 'en-GB', 0);
INSERT INTO ServiceDelivery_LocationTypes VALUES (1, 'Car park', 0, at(0)), (2, 'Entrance', 0, at(0)), (3, 'Loading bay', 0, at(0));
INSERT INTO ServiceDelivery_Location_TagType VALUES (1, 'NFC'), (2, 'QR');
INSERT INTO ServiceDelivery_Location VALUES
    (guid('a2000000-0000-4000-8000-000000000001'), NULL, 502, 'Warehouse', 3, NULL, NULL, NULL, NULL, NULL, 0, 0),
    (guid('a2000000-0000-4000-8000-000000000002'), guid('a2000000-0000-4000-8000-000000000001'), 502, 'Loading bay doors', 3, NULL, NULL, NULL, 2, 'RD-BAY-1', 1, 0),
    (guid('a2000000-0000-4000-8000-000000000003'), NULL, 502, 'Main gate', 2, NULL, NULL, NULL, 1, '04E1F2A3B4C5D6', 1, 0);
