-- User database (SAVE_DATA): built into seg_db_user_data_v001.db by Databases.targets. Copied
-- from assets only when missing, so it keeps the learner's data; every queued write lands here.
BEGIN TRANSACTION;

-- Empty: the first start fills it from the content defaults.
CREATE TABLE APP_DATA (Key TEXT PRIMARY KEY, Value TEXT, Type TEXT);

-- One row per finished unit; the newest has the highest Id. Date is dd/MM/yyyy HH:mm.
CREATE TABLE PROGRESS (Id INTEGER PRIMARY KEY AUTOINCREMENT, UnitId INTEGER, Score INTEGER, Date TEXT);

-- Awarded achievements (Ids of the content ACHIEVEMENTS table).
CREATE TABLE ACHIEVEMENTS (Id INTEGER PRIMARY KEY, Date TEXT);

-- The sentence history is kept in one row, lines joined by newlines, and is only ever updated.
-- The row always reads as at least one sentence, so it starts with a real one, not a blank row.
CREATE TABLE HISTORY (HistoryId INTEGER PRIMARY KEY, Sentence TEXT, SpokenText TEXT);
INSERT INTO HISTORY VALUES (1, 'I am happy.', 'I am happy.');

-- Store purchases plus the one Free row of the free course, which restoring never deletes.
CREATE TABLE PURCHASES (CourseId INTEGER, ProductId TEXT, State TEXT, TransactionDateUtc TEXT, AutoRenewing INTEGER, PurchaseToken TEXT, ConsumptionState TEXT, Tag TEXT);
INSERT INTO PURCHASES VALUES (1, 'free', 'Free', '', 0, '', '', 'starter');

COMMIT;
