-- Harbour View Offices (site 501, SIN 100234): its site database as first made. at(m) is the time m
-- minutes after midnight UTC of that day, ago(m) m minutes before it was made, duty(id) the duty's id
-- of that day, guid(text) a Guid's bytes.
INSERT INTO UPGRADE_HISTORY VALUES (1, 21, 5, 0, at(0));
INSERT INTO ZumeroSites VALUES (501, '100234', 'HVO', 'Harbour View Offices', '12 Quay Street', 'Dockside', 'London', NULL, 'E14 5AB', '02070000001',
    'Patrol the car park every two hours. Reception keys are in the key safe.', 1, 0, 'Harbour View Ltd');
INSERT INTO Engagement_Cultures VALUES (1, 'en-GB', 0);

-- Statuses: constant 0 open, 1 in progress, 2 closed, 3 note (BrivaVanConstants.ServiceStatus).
INSERT INTO ServiceDelivery_StatusConstants VALUES (0, 'Open'), (1, 'In progress'), (2, 'Closed'), (3, 'Note');
INSERT INTO ServiceDelivery_Status VALUES (1, 'Open', 0, 0, at(0)), (2, 'In progress', 1, 0, at(0)), (3, 'Closed', 2, 0, at(0)), (4, 'Note', 3, 0, at(0));
INSERT INTO ServiceDelivery_StatusGroups VALUES (1, 'Standard', 0, at(0));
INSERT INTO ServiceDelivery_Status_StatusGroups VALUES (1, 1, 1), (2, 2, 1), (3, 3, 1), (4, 4, 1);

INSERT INTO ServiceDelivery_IncidentTypes VALUES
    (1, 'Security breach', 'Doors, gates or fences found open or damaged', 'icon-warning', 1, 0, at(0), 1, 0, 0, 1),
    (2, 'Maintenance issue', 'Faults to report to the facilities team', 'icon-wrench', 1, 0, at(0), 1, 1, 0, 0),
    (3, 'Fire alarm', 'Alarm activations and tests', 'icon-fire', 1, 0, at(0), 0, 0, 0, 0);
INSERT INTO ServiceDelivery_IncidentTypesTranslate VALUES (1, 1, 'Security breach', NULL), (2, 1, 'Maintenance issue', NULL), (3, 1, 'Fire alarm', NULL);
INSERT INTO ServiceDelivery_IncidentTypes_Forms VALUES (1, 2, 301, guid('6d1f0a52-8c3b-4f7e-a9d2-3b5c7e9f1a24'), 1), (2, 3, 302, guid('7e2a0b63-9d4c-4a8f-b0e3-4c6d8f0a2b35'), 1);

-- Reasons a checkpoint was missed (TourType 0) or an audit point skipped (1); Comments: a comment is required.
INSERT INTO ServiceDelivery_FailureReasons VALUES
    (1, 'Access blocked', 0, at(0), 0, 1, 0), (2, 'Tag damaged or missing', 0, at(0), 1, 0, 0), (3, 'Other', 0, at(0), 1, 0, 0),
    (4, 'Area closed', 0, at(0), 0, 1, 1), (5, 'Not applicable today', 0, at(0), 1, 0, 1);

INSERT INTO ServiceDelivery_LocationTypes VALUES (1, 'Car park', 0, at(0)), (2, 'Entrance', 0, at(0)), (3, 'Office', 0, at(0));
INSERT INTO ServiceDelivery_Location_TagType VALUES (1, 'NFC'), (2, 'QR');
INSERT INTO ServiceDelivery_Location VALUES
    (guid('a1000000-0000-4000-8000-000000000001'), NULL, 501, 'Ground floor', 3, NULL, NULL, NULL, NULL, NULL, 0, 0),
    (guid('a1000000-0000-4000-8000-000000000002'), NULL, 501, 'Car park', 1, NULL, NULL, NULL, NULL, NULL, 0, 0),
    (guid('a1000000-0000-4000-8000-000000000003'), guid('a1000000-0000-4000-8000-000000000001'), 501, 'Reception', 2, 'Key safe behind the desk', NULL, NULL, 1, '04A1B2C3D4E5F6', 1, 0),
    (guid('a1000000-0000-4000-8000-000000000004'), guid('a1000000-0000-4000-8000-000000000001'), 501, 'Fire exit east', 2, NULL, NULL, NULL, 2, 'HVO-FIRE-EAST', 1, 0),
    (guid('a1000000-0000-4000-8000-000000000005'), guid('a1000000-0000-4000-8000-000000000002'), 501, 'Side gate B', 1, 'Check the padlock', NULL, NULL, 2, 'HVO-GATE-B', 1, 0),
    (guid('a1000000-0000-4000-8000-000000000006'), guid('a1000000-0000-4000-8000-000000000002'), 501, 'Car park level 1', 1, NULL, NULL, NULL, 1, '04D4E5F6A7B8C9', 1, 0);

-- Tours (TourType 0) and an audit (1): Night patrol any time, Car park check due today at noon,
-- Perimeter check in random order with touch-and-go. Checkpoints are ordered from 0.
INSERT INTO ServiceDelivery_TourDefinition (Id, SiteId, Name, Description, Notes, FlexibleTour, ExpectedDuration, Inactive, Scheduling, PreTime, DueTime, PostTime,
    FormId, CurrentPublishedId, IsTouchAndGoTour, RandomiseTour, IsScorableForm, PassedFormEnableUserAlerting, PassedFormContactEnableAlerting,
    FailedFormEnableUserAlerting, FailedFormContactEnableAlerting, TourType) VALUES
    (guid('b2000000-0000-4000-8000-000000000001'), 501, 'Night patrol', 'All checkpoints of the building and car park', 'Report any open door as an incident.',
        0, 30, 0, 0, NULL, NULL, NULL, NULL, NULL, 0, 0, 0, 0, 0, 0, 0, 0),
    (guid('b2000000-0000-4000-8000-000000000002'), 501, 'Car park check', 'Gate and level 1', NULL,
        1, 15, 0, 1, at(0), at(720), at(1439), 301, guid('6d1f0a52-8c3b-4f7e-a9d2-3b5c7e9f1a24'), 0, 0, 0, 0, 0, 0, 0, 0),
    (guid('b2000000-0000-4000-8000-000000000003'), 501, 'Fire safety audit', 'Fire exits and call points', 'Test each call point with the key.',
        1, 20, 0, 0, NULL, NULL, NULL, NULL, NULL, 0, 0, 0, 0, 0, 0, 0, 1),
    (guid('b2000000-0000-4000-8000-000000000004'), 501, 'Perimeter check', 'Random order, a scan saves the visit', NULL,
        0, 10, 0, 0, NULL, NULL, NULL, NULL, NULL, 1, 1, 0, 0, 0, 0, 0, 0);
INSERT INTO ServiceDelivery_TourScheduleHeader VALUES (1, guid('b2000000-0000-4000-8000-000000000002'), 0, at(0));
INSERT INTO ServiceDelivery_TourDefinitionLocation VALUES
    (guid('c3000000-0000-4000-8000-000000000001'), guid('a1000000-0000-4000-8000-000000000003'), guid('b2000000-0000-4000-8000-000000000001'), 0, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-000000000002'), guid('a1000000-0000-4000-8000-000000000004'), guid('b2000000-0000-4000-8000-000000000001'), 1, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-000000000003'), guid('a1000000-0000-4000-8000-000000000005'), guid('b2000000-0000-4000-8000-000000000001'), 2, 'Pull the gate to test it', 0, 1, 0),
    (guid('c3000000-0000-4000-8000-000000000004'), guid('a1000000-0000-4000-8000-000000000006'), guid('b2000000-0000-4000-8000-000000000001'), 3, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-000000000005'), guid('a1000000-0000-4000-8000-000000000005'), guid('b2000000-0000-4000-8000-000000000002'), 0, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-000000000006'), guid('a1000000-0000-4000-8000-000000000006'), guid('b2000000-0000-4000-8000-000000000002'), 1, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-000000000007'), guid('a1000000-0000-4000-8000-000000000004'), guid('b2000000-0000-4000-8000-000000000003'), 0, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-000000000008'), guid('a1000000-0000-4000-8000-000000000003'), guid('b2000000-0000-4000-8000-000000000003'), 1, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-000000000009'), guid('a1000000-0000-4000-8000-000000000003'), guid('b2000000-0000-4000-8000-000000000004'), 0, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-00000000000a'), guid('a1000000-0000-4000-8000-000000000005'), guid('b2000000-0000-4000-8000-000000000004'), 1, NULL, 0, 0, 0),
    (guid('c3000000-0000-4000-8000-00000000000b'), guid('a1000000-0000-4000-8000-000000000006'), guid('b2000000-0000-4000-8000-000000000004'), 2, NULL, 0, 0, 0);
INSERT INTO ServiceDelivery_TourLog_State VALUES (0, 'Not started', 0), (1, 'Started', 1), (2, 'Paused', 2), (3, 'Resumed', 3), (4, 'Completed', 4), (5, 'Incomplete', 5);

-- The service profile: the site's incident types (favourites have a display order), its ad hoc
-- forms, a briefing and a heartbeat every 15 minutes.
INSERT INTO ServiceDelivery_ServiceProfiles VALUES (1, 'Harbour View standard', 'Patrols, incidents, briefing and heartbeat', 0, 1, 1, 15);
INSERT INTO ServiceDelivery_SiteCards_ServiceProfiles VALUES (1, 501, 1, '2025-01-01 00:00:00.000', 1, at(0));
INSERT INTO ServiceDelivery_ServiceProfiles_EffectiveDates VALUES (1, '2025-01-01 00:00:00.000', 1);
INSERT INTO ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents VALUES (1, 1, 1, 1), (2, 1, 2, 2), (3, 1, 3, NULL);
INSERT INTO ServiceDelivery_ServiceProfiles_EffectiveDates_Forms VALUES (1, 1, 301, guid('6d1f0a52-8c3b-4f7e-a9d2-3b5c7e9f1a24'), 1),
    (2, 1, 302, guid('7e2a0b63-9d4c-4a8f-b0e3-4c6d8f0a2b35'), 2);

-- What Sam Patel (duty 9002) did in the night, as the daily occurrence book tells:
-- the side gate incident, closed, and the night patrol, completed.
INSERT INTO ServiceDelivery_Incidents VALUES (guid('3f2b8c1e-5d4a-4e6b-9a7c-1d2e3f4a5b6c'), duty(9002), 501, 1002, NULL, 1, ago(225), 'Side gate found open',
    NULL, guid('a1000000-0000-4000-8000-000000000005'), 'Security breach', 'Doors, gates or fences found open or damaged', 'Closed', 'Side gate B', 'Car park > Side gate B');
INSERT INTO ServiceDelivery_IncidentLogs VALUES
    (guid('3f2b8c1e-0000-4000-8000-000000000001'), guid('3f2b8c1e-5d4a-4e6b-9a7c-1d2e3f4a5b6c'), ago(230), 'Gate B was open.', 1, 1002, NULL, NULL, NULL),
    (guid('3f2b8c1e-0000-4000-8000-000000000002'), guid('3f2b8c1e-5d4a-4e6b-9a7c-1d2e3f4a5b6c'), ago(225), 'Closed and locked.', 3, 1002, NULL, NULL, NULL);
INSERT INTO ServiceDelivery_Tour VALUES (guid('8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d'), guid('b2000000-0000-4000-8000-000000000001'), duty(9002), 1002, ago(150), ago(120), 30,
    'Night patrol', 'All checkpoints of the building and car park', 30, NULL, NULL, NULL, NULL);
INSERT INTO ServiceDelivery_TourLog VALUES
    (guid('8a7b6c5d-0000-4000-8000-000000000001'), guid('8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d'), 1, ago(150), NULL, NULL),
    (guid('8a7b6c5d-0000-4000-8000-000000000002'), guid('8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d'), 4, ago(120), NULL, NULL);
INSERT INTO ServiceDelivery_TourLocationLog (Id, TourDefinitionLocationId, TourId, DutyId, LastUpdated, Visited, TagScanned, TourLocationName) VALUES
    (guid('8a7b6c5d-0000-4000-8000-000000000011'), guid('c3000000-0000-4000-8000-000000000001'), guid('8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d'), duty(9002), ago(146), 1, 1, 'Reception'),
    (guid('8a7b6c5d-0000-4000-8000-000000000012'), guid('c3000000-0000-4000-8000-000000000002'), guid('8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d'), duty(9002), ago(139), 1, 1, 'Fire exit east'),
    (guid('8a7b6c5d-0000-4000-8000-000000000013'), guid('c3000000-0000-4000-8000-000000000003'), guid('8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d'), duty(9002), ago(131), 1, 1, 'Side gate B'),
    (guid('8a7b6c5d-0000-4000-8000-000000000014'), guid('c3000000-0000-4000-8000-000000000004'), guid('8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d'), duty(9002), ago(123), 1, 1, 'Car park level 1');

-- Still open: a fault reported an hour before.
INSERT INTO ServiceDelivery_Incidents VALUES (guid('d4000000-0000-4000-8000-000000000001'), duty(9002), 501, 1002, NULL, 2, ago(60), 'Lift 2 out of order',
    NULL, guid('a1000000-0000-4000-8000-000000000001'), 'Maintenance issue', 'Faults to report to the facilities team', 'In progress', 'Ground floor', 'Ground floor');
INSERT INTO ServiceDelivery_IncidentLogs VALUES
    (guid('d4000000-0000-4000-8000-000000000002'), guid('d4000000-0000-4000-8000-000000000001'), ago(60), 'Stuck on level 2, engineer called.', 2, 1002, NULL, NULL, NULL);
