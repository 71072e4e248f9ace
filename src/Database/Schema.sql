-- The schema of TalvevoDb for SQLite, as the model in this project maps it (tables named like the
-- entities, columns like their properties, complex types as Property_Member). Applied by
-- SchemaInitializer when the database has no tables yet. SQLite's AUTOINCREMENT key is a single
-- column, so the tables whose model key is (Id, TourId) have Id as primary key and the pair as
-- unique key.
CREATE TABLE "TblProjectGroup" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT
);
CREATE TABLE "TblProjectMaster" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT,
    "Commissionnumber" TEXT,
    "Description" TEXT,
    "ProjectGroupId" INTEGER REFERENCES "TblProjectGroup" ("Id"),
    "AdvertisementAvailable" INTEGER NOT NULL,
    "AdvertisementUserName" TEXT,
    "AdvertisementPassword" TEXT
);
CREATE TABLE "TblProject" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT,
    "Description" TEXT,
    "ProjectMasterId" INTEGER NOT NULL REFERENCES "TblProjectMaster" ("Id"),
    "DefaultTourManagerLanguage" TEXT,
    "IsLockedForEditing" INTEGER NOT NULL,
    "IsLockedByUserName" TEXT
);
CREATE TABLE "TblLanguage" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ContentType" INTEGER NOT NULL,
    "Description" TEXT,
    "ProjectId" INTEGER REFERENCES "TblProject" ("Id"),
    "Ar" TEXT,
    "De" TEXT,
    "En" TEXT,
    "Es" TEXT,
    "Fr" TEXT,
    "It" TEXT,
    "Pt" TEXT,
    "Tr" TEXT,
    "Zh" TEXT
);
CREATE TABLE "TblImage" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER,
    "Description" TEXT,
    "ImageHigh" TEXT
);
CREATE TABLE "TblOverlay" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER,
    "Description" TEXT,
    "OverlayUri" TEXT
);
CREATE TABLE "TblCategory" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER NOT NULL,
    "Description" TEXT,
    "IsDeactived" INTEGER NOT NULL,
    "SortIndex" INTEGER NOT NULL,
    "HeaderTextId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "DetailTextId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "ImageId" INTEGER REFERENCES "TblImage" ("Id")
);
CREATE TABLE "TblLevel" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER NOT NULL,
    "Description" TEXT,
    "IsDeactived" INTEGER NOT NULL,
    "SortIndex" INTEGER NOT NULL,
    "HeaderTextId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "OverlayId" INTEGER REFERENCES "TblOverlay" ("Id")
);
CREATE TABLE "TblLink" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER REFERENCES "TblProject" ("Id"),
    "Name" TEXT,
    "Glyphicon" TEXT,
    "LinkBehavior" INTEGER NOT NULL,
    "LinkType" INTEGER NOT NULL,
    "LinkId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "TitleId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "ImageId" INTEGER REFERENCES "TblImage" ("Id")
);
CREATE TABLE "TblVideo" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ContentState" INTEGER NOT NULL,
    "Tag" TEXT,
    "VideoType" INTEGER NOT NULL,
    "OriginalName" TEXT
);
CREATE TABLE "TblVideo360Container" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER,
    "Title" TEXT,
    "Description" TEXT,
    "VideoLength" INTEGER NOT NULL,
    "VideoLowId" INTEGER REFERENCES "TblVideo" ("Id")
);
CREATE TABLE "TblTour" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER NOT NULL,
    "Description" TEXT,
    "IsCircularCourse" INTEGER NOT NULL,
    "TourData" TEXT,
    "Color" TEXT,
    "TourWidth" INTEGER NOT NULL,
    "HeaderTextId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "DetailTextId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "LevelId" INTEGER REFERENCES "TblLevel" ("Id"),
    "CategoryId" INTEGER REFERENCES "TblCategory" ("Id"),
    "ImageMapVideoId" INTEGER REFERENCES "TblImage" ("Id"),
    "TourIconPositionId" INTEGER,
    "TourIconPositionTourId" INTEGER,
    "TblVideo360ContainerId" INTEGER REFERENCES "TblVideo360Container" ("Id")
);
CREATE TABLE "TblCoordinates" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "TourId" INTEGER NOT NULL REFERENCES "TblTour" ("Id") ON DELETE CASCADE,
    "Vector_Alt" REAL NOT NULL,
    "Vector_Lat" REAL NOT NULL,
    "Vector_Lon" REAL NOT NULL,
    UNIQUE ("Id", "TourId")
);
CREATE TABLE "TblTourSyncPoints" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "TourId" INTEGER NOT NULL REFERENCES "TblTour" ("Id") ON DELETE CASCADE,
    "TimeId" INTEGER NOT NULL,
    "Latitude" REAL NOT NULL,
    "Longitude" REAL NOT NULL,
    UNIQUE ("Id", "TourId")
);
CREATE TABLE "TblPoi" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER NOT NULL,
    "Description" TEXT,
    "Coordinates_Alt" REAL NOT NULL,
    "Coordinates_Lat" REAL NOT NULL,
    "Coordinates_Lon" REAL NOT NULL,
    "ImageMapVideoId" INTEGER REFERENCES "TblImage" ("Id"),
    "HeaderTextId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "DetailTextId" INTEGER REFERENCES "TblLanguage" ("Id"),
    "LevelId" INTEGER REFERENCES "TblLevel" ("Id"),
    "ContentId" INTEGER REFERENCES "TblContent" ("Id"),
    "JumpToTourActionId" INTEGER REFERENCES "TblJumpToTourActionSet" ("Id")
);
CREATE TABLE "TblAudio" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ProjectId" INTEGER,
    "Description" TEXT
);
CREATE TABLE "TblContent" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ImageId" INTEGER REFERENCES "TblImage" ("Id"),
    "VideoId" INTEGER REFERENCES "TblVideo360Container" ("Id"),
    "AudioId" INTEGER REFERENCES "TblAudio" ("Id"),
    "Link" TEXT,
    "AutoPlay" INTEGER NOT NULL
);
CREATE TABLE "TblJumpToTourActionSet" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "TourId" INTEGER REFERENCES "TblTour" ("Id"),
    "Millisecond" INTEGER NOT NULL,
    "ZoomLevel" REAL NOT NULL
);
