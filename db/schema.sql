-- BrideTia database for MariaDB: the tables that the data layer (src/BrideTia/DAL) reads and
-- one stored procedure for each name it calls, with its parameters as the calls name them.
SET NAMES utf8mb4;

CREATE TABLE Exhibitions (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(200) NOT NULL,
  Category VARCHAR(50),
  StartDate DATETIME NULL,
  EndDate DATETIME NULL,
  Location VARCHAR(200),
  Banner VARCHAR(500),
  Summary VARCHAR(1000),
  Content LONGTEXT,
  ScheduleHtml LONGTEXT,
  ActivityHtml LONGTEXT,
  Contact VARCHAR(1000),
  RegUrl VARCHAR(500),
  ActivityRegUrl VARCHAR(500),
  IsRecommend TINYINT(1) NOT NULL DEFAULT 0,
  RecommendOrder INT NOT NULL DEFAULT 999,
  Status INT NOT NULL DEFAULT 1,
  CreateBy INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE Activities (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(200) NOT NULL,
  Category VARCHAR(50),
  StartDate DATETIME NULL,
  EndDate DATETIME NULL,
  Location VARCHAR(200),
  Banner VARCHAR(500),
  Summary VARCHAR(1000),
  Content LONGTEXT,
  ScheduleHtml LONGTEXT,
  Contact VARCHAR(1000),
  RegUrl VARCHAR(500),
  IsRecommend TINYINT(1) NOT NULL DEFAULT 0,
  RecommendOrder INT NOT NULL DEFAULT 999,
  Status INT NOT NULL DEFAULT 1,
  CreateBy INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE Users (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UserName VARCHAR(100) NOT NULL UNIQUE,
  NickName VARCHAR(50),
  Password VARCHAR(128) NOT NULL,
  CanExhibition TINYINT(1) NOT NULL DEFAULT 0,
  CanActivity TINYINT(1) NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

-- Password: the uppercase hex MD5 of the password, as the login pages compare it.
CREATE TABLE Admins (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  UserName VARCHAR(50) NOT NULL UNIQUE,
  Password VARCHAR(128) NOT NULL
) DEFAULT CHARSET = utf8mb4;

-- Inside a procedure a parameter wins over a column of the same name, so columns are qualified.
DELIMITER //

CREATE PROCEDURE GetRecommendExhibitions()
BEGIN
  SELECT e.* FROM Exhibitions e WHERE e.IsRecommend = 1 AND e.Status = 1 ORDER BY e.RecommendOrder, e.Id;
END //

-- One page (PageIndex from 1), newest first; TotalCount is the number of all matching rows.
CREATE PROCEDURE GetExhibitions(IN Keyword VARCHAR(100), IN CreateBy INT, IN PageIndex INT, IN PageSize INT)
BEGIN
  DECLARE skipRows INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT e.*, COUNT(*) OVER () AS TotalCount FROM Exhibitions e
  WHERE (IFNULL(Keyword, '') = '' OR INSTR(e.Name, Keyword) > 0) AND (CreateBy = 0 OR e.CreateBy = CreateBy)
  ORDER BY e.Id DESC LIMIT skipRows, PageSize;
END //

CREATE PROCEDURE GetSearchExhibitions(IN Keyword VARCHAR(100))
BEGIN
  SELECT e.* FROM Exhibitions e
  WHERE e.Status = 1 AND (IFNULL(Keyword, '') = '' OR INSTR(e.Name, Keyword) > 0) ORDER BY e.Id DESC;
END //

CREATE PROCEDURE GetExhibitionById(IN Id INT)
BEGIN
  SELECT e.* FROM Exhibitions e WHERE e.Id = Id;
END //

-- Id 0 inserts the row with its CreateBy; otherwise updates it and keeps its CreateBy.
CREATE PROCEDURE SaveExhibition(IN Id INT, IN Name VARCHAR(200), IN Category VARCHAR(50),
  IN StartDate DATETIME, IN EndDate DATETIME, IN Location VARCHAR(200), IN Banner VARCHAR(500),
  IN Summary VARCHAR(1000), IN Content LONGTEXT, IN ScheduleHtml LONGTEXT, IN ActivityHtml LONGTEXT,
  IN Contact VARCHAR(1000), IN RegUrl VARCHAR(500), IN ActivityRegUrl VARCHAR(500),
  IN IsRecommend TINYINT(1), IN RecommendOrder INT, IN Status INT, IN CreateBy INT)
BEGIN
  IF Id = 0 THEN
    INSERT INTO Exhibitions (Name, Category, StartDate, EndDate, Location, Banner, Summary, Content,
      ScheduleHtml, ActivityHtml, Contact, RegUrl, ActivityRegUrl, IsRecommend, RecommendOrder, Status, CreateBy)
    VALUES (Name, Category, StartDate, EndDate, Location, Banner, Summary, Content,
      ScheduleHtml, ActivityHtml, Contact, RegUrl, ActivityRegUrl, IsRecommend, RecommendOrder, Status, CreateBy);
    SELECT LAST_INSERT_ID();
  ELSE
    UPDATE Exhibitions e SET e.Name = Name, e.Category = Category, e.StartDate = StartDate,
      e.EndDate = EndDate, e.Location = Location, e.Banner = Banner, e.Summary = Summary,
      e.Content = Content, e.ScheduleHtml = ScheduleHtml, e.ActivityHtml = ActivityHtml,
      e.Contact = Contact, e.RegUrl = RegUrl, e.ActivityRegUrl = ActivityRegUrl,
      e.IsRecommend = IsRecommend, e.RecommendOrder = RecommendOrder, e.Status = Status
    WHERE e.Id = Id;
    SELECT Id;
  END IF;
END //

CREATE PROCEDURE DeleteExhibition(IN Id INT)
BEGIN
  DELETE e FROM Exhibitions e WHERE e.Id = Id;
END //

CREATE PROCEDURE GetRecommendActivities()
BEGIN
  SELECT a.* FROM Activities a WHERE a.IsRecommend = 1 AND a.Status = 1 ORDER BY a.RecommendOrder, a.Id;
END //

CREATE PROCEDURE GetActivities(IN Keyword VARCHAR(100), IN CreateBy INT, IN PageIndex INT, IN PageSize INT)
BEGIN
  DECLARE skipRows INT DEFAULT (PageIndex - 1) * PageSize;
  SELECT a.*, COUNT(*) OVER () AS TotalCount FROM Activities a
  WHERE (IFNULL(Keyword, '') = '' OR INSTR(a.Name, Keyword) > 0) AND (CreateBy = 0 OR a.CreateBy = CreateBy)
  ORDER BY a.Id DESC LIMIT skipRows, PageSize;
END //

CREATE PROCEDURE GetSearchActivities(IN Keyword VARCHAR(100))
BEGIN
  SELECT a.* FROM Activities a
  WHERE a.Status = 1 AND (IFNULL(Keyword, '') = '' OR INSTR(a.Name, Keyword) > 0) ORDER BY a.Id DESC;
END //

CREATE PROCEDURE GetActivityById(IN Id INT)
BEGIN
  SELECT a.* FROM Activities a WHERE a.Id = Id;
END //

CREATE PROCEDURE SaveActivity(IN Id INT, IN Name VARCHAR(200), IN Category VARCHAR(50),
  IN StartDate DATETIME, IN EndDate DATETIME, IN Location VARCHAR(200), IN Banner VARCHAR(500),
  IN Summary VARCHAR(1000), IN Content LONGTEXT, IN ScheduleHtml LONGTEXT, IN Contact VARCHAR(1000),
  IN RegUrl VARCHAR(500), IN IsRecommend TINYINT(1), IN RecommendOrder INT, IN Status INT, IN CreateBy INT)
BEGIN
  IF Id = 0 THEN
    INSERT INTO Activities (Name, Category, StartDate, EndDate, Location, Banner, Summary, Content,
      ScheduleHtml, Contact, RegUrl, IsRecommend, RecommendOrder, Status, CreateBy)
    VALUES (Name, Category, StartDate, EndDate, Location, Banner, Summary, Content,
      ScheduleHtml, Contact, RegUrl, IsRecommend, RecommendOrder, Status, CreateBy);
    SELECT LAST_INSERT_ID();
  ELSE
    UPDATE Activities a SET a.Name = Name, a.Category = Category, a.StartDate = StartDate,
      a.EndDate = EndDate, a.Location = Location, a.Banner = Banner, a.Summary = Summary,
      a.Content = Content, a.ScheduleHtml = ScheduleHtml, a.Contact = Contact, a.RegUrl = RegUrl,
      a.IsRecommend = IsRecommend, a.RecommendOrder = RecommendOrder, a.Status = Status
    WHERE a.Id = Id;
    SELECT Id;
  END IF;
END //

CREATE PROCEDURE DeleteActivity(IN Id INT)
BEGIN
  DELETE a FROM Activities a WHERE a.Id = Id;
END //

CREATE PROCEDURE ValidateAdmin(IN UserName VARCHAR(50), IN Password VARCHAR(128))
BEGIN
  SELECT m.Id, m.UserName FROM Admins m WHERE m.UserName = UserName AND m.Password = Password;
END //

-- -1 when the UserName is taken, else the new Id.
CREATE PROCEDURE RegisterUser(IN UserName VARCHAR(100), IN NickName VARCHAR(50), IN Password VARCHAR(128),
  IN CanExhibition TINYINT(1), IN CanActivity TINYINT(1))
BEGIN
  IF EXISTS (SELECT 1 FROM Users u WHERE u.UserName = UserName) THEN
    SELECT -1;
  ELSE
    INSERT INTO Users (UserName, NickName, Password, CanExhibition, CanActivity)
    VALUES (UserName, NickName, Password, CanExhibition, CanActivity);
    SELECT LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE ValidateUser(IN UserName VARCHAR(100), IN Password VARCHAR(128))
BEGIN
  SELECT u.Id, u.UserName, u.NickName, u.CanExhibition, u.CanActivity FROM Users u
  WHERE u.UserName = UserName AND u.Password = Password;
END //

DELIMITER ;
