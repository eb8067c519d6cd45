CREATE TABLE Users (UserID INTEGER PRIMARY KEY, NickName TEXT, Email TEXT);
CREATE TABLE Category (CategoryID INTEGER PRIMARY KEY, CategoryName TEXT);
CREATE TABLE CategoryEditor (CategoryID INTEGER PRIMARY KEY, UserID INTEGER);
CREATE TABLE ProjectProposal (ProposalID INTEGER PRIMARY KEY, CategoryID INTEGER, CategoryDesc TEXT, CreatedTime DATETIME,
  Description TEXT, Goal TEXT, RelatedInformation TEXT, RewardInfo TEXT, Status TEXT, UserID INTEGER);
CREATE TABLE Message (MessageID INTEGER PRIMARY KEY, Content TEXT, CreatedBy TEXT, CreatedTime DATETIME, FromUserID INTEGER,
  MsgCategory TEXT, ProjectID INTEGER, ProposalID INTEGER, Status TEXT, ToUserID INTEGER);
INSERT INTO Users VALUES (1, '小云', 'xiaoyun@yunfan.example'), (2, '老陈', 'chen@yunfan.example'), (3, '阿林', 'lin@yunfan.example');
INSERT INTO Category VALUES (1, '科技'), (2, '设计&amp;艺术'), (3, '公益');
INSERT INTO CategoryEditor VALUES (1, 2), (2, 3), (3, 2);
