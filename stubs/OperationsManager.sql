-- Data of the SQL Server stand-in (tds_server.py): just the tables and columns of the
-- SCOM OperationsManager database that the site's four queries read, and a few rows.
CREATE TABLE ManagementPackView (Id TEXT, Name TEXT, DisplayName TEXT, LanguageCode TEXT);
CREATE TABLE ManagedTypeView (Id TEXT, DisplayName TEXT, LanguageCode TEXT);
CREATE TABLE RuleView (Id TEXT, Name TEXT, DisplayName TEXT, Category TEXT, Description TEXT, Enabled INTEGER,
    ManagementPackId TEXT, TargetMonitoringClassId TEXT, LanguageCode TEXT);
CREATE TABLE MonitorView (Id TEXT, Name TEXT, DisplayName TEXT, Category TEXT, Description TEXT, Enabled INTEGER,
    ManagementPackId TEXT, TargetMonitoringClassId TEXT, LanguageCode TEXT);
CREATE TABLE ResolutionStateView (ResolutionStateName TEXT, ResolutionState INTEGER);
CREATE TABLE EnterpriseManagementObjectView (Id TEXT, BaseManagedEntityId TEXT, Name TEXT, DisplayName TEXT);
CREATE TABLE TypedManagedEntity (BaseManagedEntityId TEXT, ManagedTypeId TEXT, IsDeleted INTEGER);
CREATE TABLE DerivedManagedTypes (DerivedTypeId TEXT, BaseTypeId TEXT);
CREATE TABLE BaseManagedEntity (Id TEXT, FullName TEXT, IsDeleted INTEGER);

INSERT INTO ManagementPackView VALUES
 ('0a5b1c11-0000-4000-8000-000000000001', 'Contoso.Windows.Monitoring', 'Contoso Windows Monitoring', 'ENU'),
 ('0a5b1c11-0000-4000-8000-000000000002', 'Contoso.Sql.Monitoring', 'Contoso SQL Monitoring', 'ENU');
INSERT INTO ManagedTypeView VALUES
 ('0b6c2d22-0000-4000-8000-000000000001', 'Windows Computer', 'ENU'),
 ('0b6c2d22-0000-4000-8000-000000000002', 'SQL Database', 'ENU');
INSERT INTO RuleView VALUES
 ('1c7d3e33-0000-4000-8000-000000000001', 'Contoso.Windows.ProcessorTime.Collection', 'Processor Time Collection', 'PerformanceCollection',
  'Collects processor time', 1, '0a5b1c11-0000-4000-8000-000000000001', '0b6c2d22-0000-4000-8000-000000000001', 'ENU'),
 ('1c7d3e33-0000-4000-8000-000000000002', 'Contoso.Windows.SystemEvents.Collection', 'System Event Collection', 'EventCollection',
  'Collects system events', 0, '0a5b1c11-0000-4000-8000-000000000001', '0b6c2d22-0000-4000-8000-000000000001', 'ENU'),
 ('1c7d3e33-0000-4000-8000-000000000003', 'Contoso.Windows.ServiceStopped.Alert', 'Service Stopped Alert (Deprecated)', 'Alert',
  'Alerts when a service stops', 1, '0a5b1c11-0000-4000-8000-000000000001', '0b6c2d22-0000-4000-8000-000000000001', 'ENU'),
 ('1c7d3e33-0000-4000-8000-000000000004', 'Contoso.Sql.BackupFailed.Alert', NULL, 'Alert',
  'Alerts when a backup fails', 1, '0a5b1c11-0000-4000-8000-000000000002', '0b6c2d22-0000-4000-8000-000000000002', NULL);
INSERT INTO MonitorView VALUES
 ('2d8e4f44-0000-4000-8000-000000000001', 'Contoso.Sql.DatabaseStatus.Monitor', 'Database Status', 'AvailabilityHealth',
  'Checks that the database is online', 1, '0a5b1c11-0000-4000-8000-000000000002', '0b6c2d22-0000-4000-8000-000000000002', NULL);
INSERT INTO ResolutionStateView VALUES ('New', 0), ('Closed', 255);
INSERT INTO DerivedManagedTypes VALUES
 ('3e9f5a55-0000-4000-8000-000000000001', 'D0B32736-5344-2FCC-74B3-F72DC64EF572'),
 ('3e9f5a55-0000-4000-8000-000000000002', 'D0B32736-5344-2FCC-74B3-F72DC64EF572'),
 ('0b6c2d22-0000-4000-8000-000000000001', '0b6c2d22-0000-4000-8000-0000000000ff');
INSERT INTO TypedManagedEntity VALUES
 ('4fa06b66-0000-4000-8000-000000000001', '3e9f5a55-0000-4000-8000-000000000001', 0),
 ('4fa06b66-0000-4000-8000-000000000002', '3e9f5a55-0000-4000-8000-000000000002', 0),
 ('4fa06b66-0000-4000-8000-000000000003', '0b6c2d22-0000-4000-8000-000000000001', 0),
 ('4fa06b66-0000-4000-8000-000000000004', '3e9f5a55-0000-4000-8000-000000000001', 1);
INSERT INTO EnterpriseManagementObjectView VALUES
 ('4fa06b66-0000-4000-8000-000000000001', '4fa06b66-0000-4000-8000-000000000001', NULL, 'SQL Servers Group'),
 ('4fa06b66-0000-4000-8000-000000000002', '4fa06b66-0000-4000-8000-000000000002', NULL, 'Web Servers Group'),
 ('4fa06b66-0000-4000-8000-000000000003', '4fa06b66-0000-4000-8000-000000000003', 'server1.contoso.local', 'server1.contoso.local'),
 ('4fa06b66-0000-4000-8000-000000000004', '4fa06b66-0000-4000-8000-000000000004', NULL, 'Retired Group');
INSERT INTO BaseManagedEntity VALUES
 ('5ab17c77-0000-4000-8000-000000000001', 'Microsoft.SystemCenter.HealthService:server1.contoso.local', 0),
 ('5ab17c77-0000-4000-8000-000000000002', 'Microsoft.SystemCenter.HealthService:server2.contoso.local', 0),
 ('5ab17c77-0000-4000-8000-000000000003', 'Microsoft.Unix.Computer:linux1.contoso.local', 0),
 ('5ab17c77-0000-4000-8000-000000000004', 'Microsoft.SystemCenter.HealthService:retired.contoso.local', 1),
 ('5ab17c77-0000-4000-8000-000000000005', 'Microsoft.Windows.Computer:server1.contoso.local', 0);
