-- Configuration schema read by SqlStoredProcedureDataAccess<Brand>. After running this script, create
-- the procedures with SqlManagement.CreateStoredProcedures(databaseName, "Brand", "Config").
CREATE SCHEMA Config
GO

CREATE TABLE [Config].[Brand] (
    [Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(100) NULL,
    [SecurityToken] nvarchar(200) NULL,
    [APIKey] nvarchar(200) NULL,
    [EndpointUrl] nvarchar(500) NULL,
    [ServiceImplementationName] nvarchar(200) NULL
)
GO
