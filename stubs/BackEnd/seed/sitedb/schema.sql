-- The site database's tables, as the app's models (BrivaVan/Models, [Table]/[Column]) declare them.
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Tour" (
"Id" blob primary key not null ,
"TourDefinitionId" blob not null ,
"DutyId" integer ,
"EmployeeId" integer ,
"StartDate" varchar not null ,
"EndDate" varchar ,
"Duration" integer ,
"TourDefinitionName" varchar ,
"TourDefinitionDescription" varchar ,
"TourDefinitionExpectedDuration" integer ,
"TourDefinitionScheduleType" integer ,
"TourDefinitionPreTime" varchar ,
"TourDefinitionDueTime" varchar ,
"TourDefinitionPostTime" varchar );
CREATE TABLE IF NOT EXISTS "Engagement_Cultures" (
"ID" integer primary key autoincrement not null ,
"Culture" varchar ,
"Hidden" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Briefing" (
"Id" blob primary key not null ,
"DutyId" integer not null ,
"GPSLatitude" integer ,
"GPSLongitude" integer ,
"LastUpdated" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_FailureReasons" (
"Id" integer primary key autoincrement not null ,
"Reason" varchar not null ,
"Inactive" integer not null ,
"LastUpdated" varchar not null ,
"Comments" integer not null ,
"Default" integer not null ,
"TourType" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_FailureReasonsTranslate" (
"Id" integer primary key autoincrement not null ,
"FailureReasonId" integer not null ,
"CultureId" integer not null ,
"Reason" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_FileTypeConstants" (
"Id" integer primary key autoincrement not null ,
"Name" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_FormSubmissions" (
"SubmissionId" blob primary key not null ,
"PublishedId" blob ,
"IncidentId" blob ,
"DutyId" integer ,
"EmployeeId" integer ,
"StartDate" varchar not null ,
"EndDate" varchar ,
"Duration" integer ,
"TourDefinitionLocationId" blob ,
"TourId" blob ,
"FormPassMark" integer ,
"FormTitle" varchar ,
"FormSubtitle" varchar );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_FormSubmissionsLog" (
"Id" blob primary key not null ,
"SubmissionId" blob not null ,
"StatusId" integer not null ,
"LogDateTime" varchar not null ,
"GPSLatitude" integer ,
"GPSLongitude" integer ,
"UserId" integer ,
"EmployeeId" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Heartbeat" (
"Id" blob primary key not null ,
"DutyId" integer not null ,
"GPSLatitude" integer ,
"GPSLongitude" integer ,
"LastUpdated" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_IncidentLogs" (
"Id" blob primary key not null ,
"IncidentId" blob not null ,
"LastUpdated" varchar not null ,
"Comments" varchar ,
"StatusId" integer not null ,
"EmployeeId" integer ,
"UserId" integer ,
"GPSLatitude" integer ,
"GPSLongitude" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_IncidentLogs_Media" (
"Id" blob primary key not null ,
"LogId" blob ,
"FileType" integer not null ,
"DisplayName" varchar not null ,
"FileName" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Incidents" (
"Id" blob primary key not null ,
"DutyId" integer ,
"SiteId" integer not null ,
"EmployeeId" integer ,
"UserId" integer ,
"IncidentTypeId" integer not null ,
"LastUpdated" varchar not null ,
"Title" varchar ,
"TourId" blob ,
"LocationId" blob ,
"IncidentTypeName" varchar ,
"IncidentTypeDescription" varchar ,
"Status" varchar ,
"LocationName" varchar ,
"LocationPath" varchar );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_IncidentTypes" (
"Id" integer primary key autoincrement not null ,
"Name" varchar not null ,
"Description" varchar ,
"Icon" varchar not null ,
"StatusGroupId" integer not null ,
"Inactive" integer not null ,
"LastUpdated" varchar not null ,
"Image" integer not null ,
"Video" integer not null ,
"AuthorType" integer not null ,
"EnableSharing" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_IncidentTypesTranslate" ("IncidentTypeId" integer NOT NULL, "CultureId" integer NOT NULL, "Name" varchar NOT NULL, "Description" varchar, PRIMARY KEY ("IncidentTypeId", "CultureId"));
CREATE TABLE IF NOT EXISTS "ServiceDelivery_IncidentTypes_Forms" (
"Id" integer primary key autoincrement not null ,
"IncidentTypeId" integer not null ,
"FormId" integer not null ,
"CurrentPublishedId" blob ,
"DisplayOrder" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_IncidentType_PayLevel" (
"Id" integer primary key autoincrement not null ,
"IncidentTypeId" integer not null ,
"PayLevelId" integer not null ,
"LastUpdated" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Location" (
"Id" blob primary key not null ,
"ParentId" blob ,
"SiteId" integer not null ,
"Name" varchar not null ,
"TypeId" integer ,
"Notes" varchar ,
"GPSLatitude" integer ,
"GPSLongitude" integer ,
"TagTypeId" integer ,
"TagCode" varchar ,
"TourPoint" integer not null ,
"Inactive" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_LocationTypes" (
"Id" integer primary key autoincrement not null ,
"Type" varchar not null ,
"Inactive" integer not null ,
"LastUpdated" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Location_TagType" (
"Id" integer primary key autoincrement not null ,
"TagType" varchar );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_ServiceProfiles" (
"Id" integer primary key autoincrement not null ,
"Name" varchar not null ,
"Description" varchar not null ,
"Inactive" integer not null ,
"Briefing" integer not null ,
"Heartbeat" integer not null ,
"HeartbeatOccurrence" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_ServiceProfiles_EffectiveDates" (
"Id" integer primary key autoincrement not null ,
"EffectiveDate" varchar not null ,
"ServiceProfilesId" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_ServiceProfiles_EffectiveDates_Forms" (
"Id" integer primary key autoincrement not null ,
"ServiceProfilesEffectiveDatesId" integer not null ,
"FormId" integer not null ,
"CurrentPublishedId" blob ,
"DisplayOrder" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents" (
"Id" integer primary key autoincrement not null ,
"ServiceProfilesEffectiveDatesId" integer not null ,
"IncidentTypeId" integer not null ,
"DisplayOrder" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_SiteCards_ServiceProfiles" (
"Id" integer primary key autoincrement not null ,
"SiteId" integer not null ,
"ProfileId" integer not null ,
"EffectiveDate" varchar not null ,
"UserId" integer not null ,
"LastUpdated" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Status" (
"Id" integer primary key autoincrement not null ,
"Name" varchar not null ,
"StatusConstantId" integer not null ,
"Inactive" integer not null ,
"LastUpdated" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_StatusConstants" (
"Id" integer primary key autoincrement not null ,
"Name" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_StatusGroups" (
"Id" integer primary key autoincrement not null ,
"Name" varchar not null ,
"Inactive" integer not null ,
"LastUpdated" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_StatusTranslate" (
"Id" integer primary key autoincrement not null ,
"StatusId" integer not null ,
"CultureId" integer not null ,
"Name" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_Status_StatusGroups" (
"Id" integer primary key autoincrement not null ,
"StatusId" integer not null ,
"StatusGroupId" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourDefinition" (
"Id" blob primary key not null ,
"SiteId" integer not null ,
"Name" varchar not null ,
"Description" varchar not null ,
"Notes" varchar ,
"FlexibleTour" integer not null ,
"ExpectedDuration" integer ,
"Inactive" integer not null ,
"Scheduling" integer not null ,
"PreTime" varchar ,
"DueTime" varchar ,
"PostTime" varchar ,
"FormId" integer ,
"CurrentPublishedId" blob ,
"IsTouchAndGoTour" integer not null ,
"RandomiseTour" integer not null ,
"IsScorableForm" integer not null ,
"PassedFormEnableAlerting" integer ,
"PassedFormEnableUserAlerting" integer not null ,
"PassedFormDeriveEscalationGroup" integer ,
"PassedFormDefineEscalationGroup" integer ,
"PassedFormEscalationGroupId" integer ,
"PassedFormEmailTemplateId" integer ,
"PassedFormContactEnableAlerting" integer not null ,
"PassedFormContactEmailTemplateId" integer ,
"FailedFormEnableAlerting" integer ,
"FailedFormEnableUserAlerting" integer not null ,
"FailedFormDeriveEscalationGroup" integer ,
"FailedFormDefineEscalationGroup" integer ,
"FailedFormEscalationGroupId" integer ,
"FailedFormEmailTemplateId" integer ,
"FailedFormContactEnableAlerting" integer not null ,
"FailedFormContactEmailTemplateId" integer ,
"TourType" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourDefinitionLocation" (
"Id" blob primary key not null ,
"LocationId" blob not null ,
"TourDefinitionId" blob not null ,
"Order" integer not null ,
"Notes" varchar ,
"Inactive" integer not null ,
"ForceNotes" integer ,
"DisableFormQuestions" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourDefinition_PayLevel" (
"Id" integer primary key autoincrement not null ,
"TourDefinitionId" blob not null ,
"PayLevelId" integer not null ,
"LastUpdated" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourLocationLog" (
"Id" blob primary key not null ,
"TourDefinitionLocationId" blob not null ,
"TourId" blob not null ,
"DutyId" integer not null ,
"LastUpdated" varchar not null ,
"Visited" integer not null ,
"Comments" varchar ,
"TagScanned" integer not null ,
"GPSLatitude" integer ,
"GPSLongitude" integer ,
"FailureReasonId" integer ,
"TourLocationName" varchar ,
"TourLocationPath" varchar ,
"TourLocationType" varchar ,
"TourLocationTagType" varchar );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourLocationMediaLog" (
"Id" blob primary key not null ,
"LocationLogId" blob ,
"FileType" integer not null ,
"DisplayName" varchar not null ,
"FileName" varchar not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourLog" (
"Id" blob primary key not null ,
"TourId" blob not null ,
"StateId" integer not null ,
"LastUpdated" varchar not null ,
"GPSLatitude" integer ,
"GPSLongitude" integer );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourLog_State" (
"Id" integer primary key autoincrement not null ,
"State" varchar ,
"StatusConstantId" integer not null );
CREATE TABLE IF NOT EXISTS "ServiceDelivery_TourScheduleHeader" (
"Id" integer primary key autoincrement not null ,
"TourDefinitionId" blob not null ,
"ScheduleType" integer not null ,
"StartDate" varchar not null );
CREATE TABLE IF NOT EXISTS "UPGRADE_HISTORY" (
"ID" integer primary key autoincrement not null ,
"Major" integer not null ,
"Minor" integer not null ,
"Revision" integer not null ,
"Timestamp" varchar not null );
CREATE TABLE IF NOT EXISTS "ZumeroSites" (
"SiteId" integer primary key not null ,
"LocationIdentificationNumber" varchar ,
"SiteCode" varchar not null ,
"SiteName" varchar not null ,
"Address1" varchar ,
"Address2" varchar ,
"City" varchar ,
"StateID" integer ,
"ZipCode" varchar ,
"Telephone1" varchar ,
"SiteInstructions" varchar ,
"EmployeePhotoBookOn" integer not null ,
"IdCardPhotoBookOn" integer not null ,
"CustomerName" varchar not null );
