CREATE TABLE gblogdata (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  title TEXT, author TEXT, classid INTEGER, classname TEXT, classpages INTEGER, pubDate TEXT,
  tags TEXT, imageurl TEXT, description TEXT, contents TEXT, condition INTEGER DEFAULT 0
);
CREATE TABLE gblogpages (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  classid INTEGER, classnums INTEGER, classname TEXT
);
CREATE TABLE book (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  gaid INTEGER, gusermail TEXT, ghead TEXT, gname TEXT, gcontent TEXT, gccontent TEXT,
  gip TEXT, gtime TEXT, site TEXT, gsh INTEGER DEFAULT 0
);
