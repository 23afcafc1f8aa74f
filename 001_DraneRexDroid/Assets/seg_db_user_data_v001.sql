-- User database (SAVE_DATA): built into seg_db_user_data_v001.db by Databases.targets. Copied
-- from assets only when missing, so it keeps the learner's data; every queued write lands here.
BEGIN TRANSACTION;

-- The content database's defaults, so that the settings' UPDATEs find their rows after Clear data.
CREATE TABLE APP_DATA (Key TEXT PRIMARY KEY, Value TEXT, Type TEXT);
INSERT INTO APP_DATA VALUES
('IsCountdownTimerEnabled', 'True', 'BOOL'), ('IntGameSpeed', '50', 'INT'), ('StrSelectedTTSLocale', 'UNKNOWN', 'STRING'),
('IsSoundEffectsEnabled', 'True', 'BOOL'), ('IsTextToSpeechEnabled', 'True', 'BOOL'),
('IntTextToSpeechPitch', '100', 'INT'), ('IntTextToSpeechVolume', '100', 'INT'), ('IntTextToSpeechRate', '100', 'INT'),
('IsUseTranslations', 'True', 'BOOL'), ('IsShowTipHighlightToTranslate', 'True', 'BOOL'),
('IsShowTipSmash', 'True', 'BOOL'), ('IsShowTipLink', 'True', 'BOOL'), ('IsShowTipListenAndLink', 'True', 'BOOL'),
('IsShowTipCorrect', 'True', 'BOOL'), ('IsShowTipPhrasePairs', 'True', 'BOOL'), ('IsShowTipGapFill', 'True', 'BOOL'),
('IsShowTipVocabGrow', 'True', 'BOOL'), ('IsShowTipVocabMatch', 'True', 'BOOL'), ('IsShowTipSkipLevel', 'True', 'BOOL'), ('IsLineBreakInFullScreenEnabled', 'True', 'BOOL'), ('IsWordWrapEnabled', 'True', 'BOOL'),
('IsGoogleTextToSpeechInstalled', 'False', 'BOOL'),
('IsUnderstoodGameTypeSmash', 'False', 'BOOL'), ('IsUnderstoodGameTypeLink', 'False', 'BOOL'), ('IsUnderstoodGameTypeCorrect', 'False', 'BOOL'),
('IsUnderstoodGameTypeGather', 'False', 'BOOL'), ('IsUnderstoodGameTypeGapFill', 'False', 'BOOL'),
('IsUnderstoodGameTypeVocabGrow', 'False', 'BOOL'), ('IsUnderstoodGameTypeVocabMatch', 'False', 'BOOL'),
('IsAppRated', 'False', 'BOOL'), ('IsDataConversionCompleted', 'False', 'BOOL'), ('IsAnalytics', 'True', 'BOOL'),
('IsInEEA', 'False', 'BOOL'), ('IsGDPRConsentFinished', 'False', 'BOOL'), ('IsGDPRConsentGiven', 'False', 'BOOL'),
('StrDateInstalled', '', 'STRING'), ('StrPurchaseDate', '', 'STRING'), ('StrAppType', '', 'STRING'),
('StrPurchaseAppId', '', 'STRING'), ('StrPurchaseReceipt', '', 'STRING'), ('StrPurchaseKey', '', 'STRING'),
('IntSessions', '0', 'INT'), ('IsPurchased', 'False', 'BOOL'), ('IntInterstitialTimeInterval', '180', 'INT'),
('IntGameplayDurationTotal', '0', 'INT'), ('IntTutorialDurationTotal', '0', 'INT'),
('IsAnalyticsLoggedFirstGameIntro', 'False', 'BOOL'), ('IsAnalyticsLoggedFirstUnitAttempted', 'False', 'BOOL'),
('IsAnalyticsLoggedFirstIABScreenViaProgress', 'False', 'BOOL'), ('IsAnalyticsLoggedFirstIABScreenViaBrowse', 'False', 'BOOL'),
('IsAnalyticsLoggedFirstTextToolbarSelection', 'False', 'BOOL'), ('IsAnalyticsLoggedFirstActionCourseClick', 'False', 'BOOL'),
('IsAnalyticsLoggedFirstActionStartButtonClick', 'False', 'BOOL'),
('IntAnalyticsTotalStudyTime', '0', 'INT'), ('IntAnalyticsSessionTime', '0', 'INT'), ('IntAnalyticsSessionCount', '0', 'INT'),
('IntAnalyticsTotalUnitsPassed', '0', 'INT'), ('IsDataConversionAchievementsCompleted', 'False', 'BOOL'),
('SelectedVoiceUS', '', 'STRING'), ('SelectedVoiceGB', '', 'STRING');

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
