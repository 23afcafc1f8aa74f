-- Content database (CONTENT_DATA): built into seg_db_content_v002.db by Databases.targets.
-- Read only; the app copies it from assets at start. Enums are stored as their int values.
BEGIN TRANSACTION;

CREATE TABLE COURSES (CourseId INTEGER PRIMARY KEY, CourseOrder INTEGER, CourseTitle TEXT, CourseTitleShort TEXT, TitleTransKeys TEXT);
INSERT INTO COURSES VALUES
(1, 1, 'English Grammar: Starter', 'Starter', '[starter]'),
(2, 2, 'English Grammar: Next Steps', 'Next Steps', '[next_steps]');

CREATE TABLE CHAPTERS (CourseId INTEGER, ChapterId INTEGER PRIMARY KEY, ChapterOrder INTEGER, ChapterKey TEXT, ChapterTitle TEXT, TitleTransKeys TEXT, ChapterSubtitle TEXT, IsChallenge INTEGER NOT NULL DEFAULT 0);
INSERT INTO CHAPTERS VALUES
(1, 1, 1, 'be', 'The verb ''to be''', '[to_be]', 'am, is, are', 0),
(1, 2, 2, 'present_simple', 'Present simple', '[present_simple]', 'play, plays, do, does', 0),
(1, 3, 3, 'vocabulary', 'Words and pictures', '[vocabulary]', 'first words', 0),
(2, 4, 1, 'can', 'Can and can''t', '[can]', 'ability', 0),
(2, 5, 2, 'past_simple', 'Past simple', '[past_simple]', 'went, had, was', 0);

-- Free units: chapters with ChapterOrder <= ChaptersPlayable and units with UnitOrder <=
-- UnitsPlayable. Course 1 is wholly free; course 2 lets one unit be tried before buying.
CREATE TABLE DEFAULT_UNLOCKED (CourseId INTEGER PRIMARY KEY, CourseKey TEXT, ChaptersPlayable INTEGER, UnitsPlayable INTEGER);
INSERT INTO DEFAULT_UNLOCKED VALUES (1, 'starter', 99, 99), (2, 'next_steps', 1, 1);

-- GameType: SMASH, LINK, CORRECT, PHRASE_PAIRS, LISTEN_AND_LINK, GAP_FILL, QA_GAP_FILL,
-- VOCAB_MATCH, VOCAB_GROW. DataSource: SEN_DATA, VERB_DATA (verbs in SubUnitReferences),
-- UNIT_REF (unit keys in SubUnitReferences), PHRASE_PAIRS_DATA, VOCAB_IMAGE_CONFIG.
-- IntroItems (gameplay tutorial): sentences split by ';', "word#word|blank index|false option",
-- or "A#B" pairs.
CREATE TABLE UNITS (ChapterId INTEGER, UnitId INTEGER PRIMARY KEY, UnitKey TEXT, UnitOrder INTEGER, UnitTitle TEXT, TitleTransKeys TEXT,
 IsListening INTEGER NOT NULL DEFAULT 0, IsChallenge INTEGER NOT NULL DEFAULT 0, IsOptional INTEGER NOT NULL DEFAULT 0,
 StreakRequired INTEGER, TutorialMain TEXT, TutorialHints INTEGER, GameType TEXT, DataSource TEXT, IntroItems TEXT, SubUnitReferences TEXT,
 ConversationType TEXT, TenseKeys TEXT, SentenceTypeQ TEXT, SentenceTypeA TEXT, PosNeg TEXT, ContractedPos TEXT, ContractedNeg TEXT,
 WithAdverbs TEXT, FalseTenseKeys TEXT, FalseOptionPhraseCodes TEXT, SpecifiedOptionString TEXT, ObjectsAsOptions TEXT, CategoryIsSpoken TEXT,
 NumFalseOptions INTEGER NOT NULL DEFAULT 2);
INSERT INTO UNITS (ChapterId, UnitId, UnitKey, UnitOrder, UnitTitle, TitleTransKeys, IsListening, IsOptional, StreakRequired, TutorialMain, TutorialHints,
 GameType, DataSource, IntroItems, SubUnitReferences, ConversationType, TenseKeys, SentenceTypeQ, SentenceTypeA, PosNeg, WithAdverbs,
 FalseTenseKeys, FalseOptionPhraseCodes, SpecifiedOptionString, CategoryIsSpoken) VALUES
(1, 1, 'be_statements', 1, 'I am, you are', '[statements]', 0, 0, 8, '1', 101, 'SMASH', 'SEN_DATA',
 'I#am#happy.|1;She#is#at home.|1', NULL, 'S', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(1, 2, 'be_questions', 2, 'Is he at home?', '[questions]', 0, 0, 8, '1', 101, 'LINK', 'SEN_DATA',
 'Is#he#at home?|0;Yes,#he#is.|2', NULL, 'QA', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(1, 3, 'be_pairs', 3, 'Match the pairs', '[pairs]', 0, 1, 6, '1', 101, 'PHRASE_PAIRS', 'PHRASE_PAIRS_DATA',
 'I#am a student;he/she#is at work;you/we/they#are at school', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 'YES'),
(1, 4, 'be_listening', 4, 'Listen: am, is, are', '[listening]', 1, 0, 8, '1', 101, 'LISTEN_AND_LINK', 'UNIT_REF',
 'They#are#from Spain.|1;Are#you#ready?|0', 'be_statements;be_questions', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(1, 5, 'be_corrections', 5, 'Correct the sentences', '[corrections]', 0, 0, 8, '1', 101, 'CORRECT', 'SEN_DATA',
 'There#is#a cat#in the room.|1|are;These#are#my shoes.|1|is', NULL, 'S', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(2, 6, 'ps_routines', 1, 'Daily routines', '[daily_routines]', 0, 0, 4, '2', 102, 'GAP_FILL', 'SEN_DATA',
 'Tom#gets up#at seven o''clock.|1;He#has#breakfast.|1', NULL, 'S', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(2, 7, 'ps_questions', 2, 'Do you play tennis?', '[questions]', 0, 0, 4, '2', 102, 'QA_GAP_FILL', 'VERB_DATA',
 'Do#you#play#tennis?|0;Yes,#I#do.|2', 'Play;Like', 'QA', 'PrSi', 'OPEN;CLOSED', 'OPEN_ANSWER;SHORT_ANSWER', '_', 'NO', 'PrCo', 'XxCv', 'C:not', NULL),
(2, 8, 'ps_do_does', 3, 'He plays, he doesn''t play', '[statements]', 0, 0, 8, '2', 102, 'SMASH', 'VERB_DATA',
 'He#plays#football.|1;She#doesn''t#like#tea.|1', 'Play;Like', 'S', 'PrSi', NULL, NULL, '_', 'NO', 'PrCo', 'XxCv', 'C:not', NULL),
(3, 9, 'vocab_match', 1, 'Match the pictures', '[vocabulary]', 0, 0, 6, NULL, NULL, 'VOCAB_MATCH', 'VOCAB_IMAGE_CONFIG',
 NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(3, 10, 'vocab_grow', 2, 'Grow the words', '[vocabulary]', 0, 0, 6, NULL, NULL, 'VOCAB_GROW', 'VOCAB_IMAGE_CONFIG',
 NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(4, 11, 'can_statements', 1, 'I can swim', '[statements]', 0, 0, 8, '3', NULL, 'SMASH', 'SEN_DATA',
 'I#can#swim.|1;He#can''t#drive.|1', NULL, 'S', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(4, 12, 'can_questions', 2, 'Can you cook?', '[questions]', 0, 0, 8, '3', NULL, 'LINK', 'SEN_DATA',
 'Can#you#cook?|0;Yes,#I#can.|2', NULL, 'QA', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
(5, 13, 'past_story', 1, 'Last weekend', '[past_simple]', 0, 0, 4, NULL, NULL, 'GAP_FILL', 'SEN_DATA',
 'We#went#to the beach.|1;We#had#a picnic.|1', NULL, 'S', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);

-- DataItem: conversation lines split by '~', phrase sections by '_', options by '|', question and
-- answer halves by '/', sub-phrases by '%' with alternatives by '#'. "*word<false1,false2>" marks
-- the blank and its false options. PhraseLinking "line,section=Letter" makes sections with the
-- same letter pick the same option.
CREATE TABLE SEN_DATA (PhraseLinking TEXT, Unit TEXT, Verb TEXT, TenseKey TEXT, PhraseCodesOpen TEXT, PhraseCodesClosed TEXT, TenseCategory TEXT, HasAdverbs TEXT, DataItem TEXT);
INSERT INTO SEN_DATA (PhraseLinking, Unit, DataItem) VALUES
('0,0=A;0,1=A', 'be_statements', 'I|You|He|She|We|They_*am<is,are>|*are<am,is>|*is<am,are>|*is<am,are>|*are<am,is>|*are<am,is>_happy#tired#at home#from Spain'),
('0,0=A;0,1=A', 'be_statements', 'My brother|My parents|The teacher|Anna and Tom_*is<are,am>|*are<is,am>|*is<are,am>|*are<is,am>_at work#in the garden#very kind'),
('0,0=A;0,1=A', 'be_statements', 'I|He|She|We|They_*''m not<isn''t,aren''t>|*isn''t<''m not,aren''t>|*isn''t<''m not,aren''t>|*aren''t<''m not,isn''t>|*aren''t<''m not,isn''t>_hungry#late#at school'),
('0,0=A;0,1=A;0,3=A', 'be_questions', '*Is<Are,Am>/Yes,|*Are<Is,Am>/Yes,|*Is<Are,Am>/No,|*Are<Is,Am>/No,_he|they|she|you/I_at home#at school#hungry#ready/_/*is<are,am>|/*are<is,am>|/*isn''t<aren''t,''m not>|/*''m not<isn''t,aren''t>'),
('0,1=A;0,2=A;0,3=A', 'be_questions', 'Where/_*is<are,am>/|*are<is,am>/_your sister/She|your parents/They_/*''s<''re,''m>|/*''re<''s,''m>_/at work#in the garden#at the shop'),
('0,1=A;0,2=A', 'be_corrections', 'There_*is<are>|*are<is>_a cat#a book#a lamp|two cats#some books#three lamps_in the room#on the table'),
('0,0=A;0,1=A', 'be_corrections', 'My friends|My sister_*are<is>|*is<are>_from London#very funny#at the cinema'),
('0,0=A;0,1=A;0,2=A', 'be_corrections', 'This|These_*is<are>|*are<is>_my bag#my phone|my shoes#my keys'),
(NULL, 'ps_routines', 'Tom_*gets up<get up,getting up>_at seven o''clock~He_*has<have,having>_breakfast#a shower~Then he_*goes<go,going>_to work by bus'),
(NULL, 'ps_routines', 'I_*live<lives,living>_in a small flat~My sister_*works<work,working>_in a hospital~We_*watch<watches,watching>_TV in the evening'),
(NULL, 'ps_routines', 'Anna_*doesn''t<don''t,isn''t>_like coffee~She_*drinks<drink,drinking>_tea#water~Her friends_*don''t<doesn''t,aren''t>_drink tea'),
(NULL, 'can_statements', 'I|My brother|We|They_*can<cans,is>_swim#cook#ride a bike#speak English'),
(NULL, 'can_statements', 'He|My parents|I_*can''t<doesn''t,isn''t>_drive a car#dance#play the piano'),
('0,0=A;0,3=A', 'can_questions', '*Can<Do,Are>/Yes,|*Can<Do,Are>/No,_you/I|he|she|they_swim#cook#drive/_/*can<can''t,do>|/*can''t<can,don''t>'),
(NULL, 'past_story', 'Last Saturday we_*went<go,goes>_to the beach~We_*had<have,has>_a picnic~In the evening we_*watched<watch,watches>_a film'),
(NULL, 'past_story', 'Yesterday I_*got up<get up,gets up>_at six o''clock~I_*didn''t have<don''t have,didn''t had>_breakfast~I_*was<were,am>_very tired');

-- VERB_DATA sections follow the code letters of the ORDER_REFERENCE row of VERB_STRUCTURE:
-- W wh-word, X/x question word Do/do, S/s subject (sentence start / after Do), C negative,
-- V base verb, v verb after the subject, O object, A time. "<@R>" takes the false options of
-- the FALSE_OPTIONS rows of the unit's FalseTenseKeys.
CREATE TABLE VERB_DATA (PhraseLinking TEXT, Unit TEXT, Verb TEXT, TenseKey TEXT, PhraseCodesOpen TEXT, PhraseCodesClosed TEXT, TenseCategory TEXT, HasAdverbs TEXT, DataItem TEXT);
INSERT INTO VERB_DATA VALUES
('0,1=A;0,2=A;0,3=A;0,4=A;0,5=A;0,7=A', NULL, 'Play', 'PrSi', 'VA', 'VOA', 'SIMPLE', 'NO',
 'What_*Do<Does,Are>|*Does<Do,Is>|*Does<Do,Is>|*Do<Does,Are>_*do<@R>|*does<@R>|*does<@R>|*do<@R>_I|He|She|They_you/I|he|she|they_*don''t<doesn''t>|*doesn''t<don''t>|*doesn''t<don''t>|*don''t<doesn''t>_play_*play<plays,playing>|*plays<play,playing>|*plays<play,playing>|*play<plays,playing>_football#tennis#the guitar_at the weekend#after school#on Saturdays'),
('0,1=A;0,2=A;0,3=A;0,4=A;0,5=A;0,7=A', NULL, 'Like', 'PrSi', 'V', 'VO', 'SIMPLE', 'NO',
 'What_*Do<Does,Are>|*Does<Do,Is>|*Does<Do,Is>|*Do<Does,Are>_*do<@R>|*does<@R>|*does<@R>|*do<@R>_I|He|She|They_you/I|he|she|they_*don''t<doesn''t>|*doesn''t<don''t>|*doesn''t<don''t>|*don''t<doesn''t>_like_*like<likes,liking>|*likes<like,liking>|*likes<like,liking>|*like<likes,liking>_tea#pizza#cats#rock music_'),
(NULL, NULL, 'FALSE_OPTIONS', 'PrCo', NULL, NULL, 'CONTINUOUS', 'NO', '_Are,Is_are,is,am___aren''t,isn''t____');

-- Sentence shapes: PhraseCodes (plus the row's PhraseCodesOpen/Closed when InsertPhraseCodesRef
-- says so) give the word order; '_' means any or none.
CREATE TABLE VERB_STRUCTURE (TenseCategory TEXT, SentenceType TEXT, WithAdverbs TEXT, PosNeg TEXT, Contraction TEXT, PrependString TEXT, PhraseCodes TEXT, InsertPhraseCodesRef TEXT, AppendPhraseCodes TEXT, OpenOrClosed TEXT);
INSERT INTO VERB_STRUCTURE VALUES
('ORDER_REFERENCE', NULL, NULL, NULL, NULL, NULL, 'WXxSsCVvOA', NULL, NULL, NULL),
('SIMPLE', 'SENTENCE', '_', 'POS', '_', '_', 'SvOA', NULL, NULL, '_'),
('SIMPLE', 'SENTENCE', '_', 'NEG', '_', '_', 'SCVOA', NULL, NULL, '_'),
('SIMPLE', 'CLOSED', '_', '_', '_', '_', 'Xs', 'CLOSED', NULL, 'CLOSED'),
('SIMPLE', 'OPEN', '_', '_', '_', '_', 'Wxs', 'OPEN', NULL, 'OPEN'),
('SIMPLE', 'SHORT_ANSWER', '_', 'POS', '_', 'Yes,', 'sx', NULL, NULL, 'CLOSED'),
('SIMPLE', 'SHORT_ANSWER', '_', 'NEG', '_', 'No,', 'sC', NULL, NULL, 'CLOSED'),
('SIMPLE', 'OPEN_ANSWER', '_', 'POS', '_', '_', 'SvOA', NULL, NULL, 'OPEN');

-- Category is the A phrase; DataItem holds B phrases: groups split by '_', alternatives by '|'.
CREATE TABLE PHRASE_PAIRS_DATA (Unit TEXT, Category TEXT, DataItem TEXT);
INSERT INTO PHRASE_PAIRS_DATA VALUES
('be_pairs', 'I', 'am a student|am tired_am from Spain|am at home'),
('be_pairs', 'he/she', 'is a doctor|is hungry_is from Italy|is at work'),
('be_pairs', 'you/we/they', 'are students|are late_are from Brazil|are at school');

-- Cfg* hold ';' lists, one value per image; X, Y and scales are fractions of the card width.
CREATE TABLE VOCAB_IMAGE_CONFIG (Id INTEGER PRIMARY KEY, Key TEXT, DisplayText TEXT, SpokenText TEXT, PartSpeech TEXT, CfgImages TEXT, CfgScales TEXT, CfgX TEXT, CfgY TEXT, CfgRotation TEXT, CfgType TEXT, CfgEditable TEXT);
INSERT INTO VOCAB_IMAGE_CONFIG VALUES
(1, 'cat', 'cat', 'cat', 'n', 'vocab_cat', '1', '0.5', '0.5', '0', 'SINGLE', '1'),
(2, 'apples', 'apples', 'apples', 'n', 'vocab_apple;vocab_apple;vocab_apple', '0.4;0.4;0.4', '0.3;0.5;0.7', '0.55;0.4;0.55', '0;10;-10', 'COMPOSITE', '1'),
(3, 'actor', 'actor', 'actor', 'n', 'vocab_actor', '1', '0.5', '0.5', '0', 'SINGLE', '1'),
(4, 'you', 'you', 'you', 'pron', 'vocab_you', '1', '0.5', '0.5', '0', 'SINGLE', '0'),
(5, 'builder', 'builder', 'builder', 'n', 'vocab_builder_1;vocab_builder_2', '1;1', '0.5;0.5', '0.5;0.5', '0;0', 'CYCLED', '1'),
(6, 'tall_ind', 'tall', 'tall', 'adj', 'vocab_person;vocab_arrow_up', '0.8;0.3', '0.4;0.8', '0.5;0.3', '0;0', 'COMPOSITE', '0');

-- BoxType: 0 TEXT, 2 GRAMMAR_BOX, 3 EXAMPLES_BOX, 4 TIPS_BOX, 9 HINTS_BOX. ParaStyle: 0 T_TITLE,
-- 1 T_DATA, 2 H1, 3 H2, 4 P. TutId 101 and 102 are the hints of tutorials 1 and 2.
CREATE TABLE GRAMMAR_TUTORIAL_DATA (TutId INTEGER, PageId INTEGER, ItemId INTEGER, CellId INTEGER, Row INTEGER, Col INTEGER, BoxType INTEGER, ParaStyle INTEGER, ContentData TEXT);
INSERT INTO GRAMMAR_TUTORIAL_DATA VALUES
(1, 1, 1, 1, 0, 0, 0, 2, 'The verb ''to be'''),
(1, 1, 1, 2, 1, 0, 0, 4, '[to_be]'),
(1, 1, 1, 3, 2, 0, 0, 4, 'We use am, is and are to say who somebody is, or how or where they are.'),
(1, 1, 2, 4, 0, 0, 2, 0, 'Subject'), (1, 1, 2, 5, 0, 1, 2, 0, 'to be'),
(1, 1, 2, 6, 1, 0, 2, 1, 'I'), (1, 1, 2, 7, 1, 1, 2, 1, 'am'),
(1, 1, 2, 8, 2, 0, 2, 1, 'he / she / it'), (1, 1, 2, 9, 2, 1, 2, 1, 'is'),
(1, 1, 2, 10, 3, 0, 2, 1, 'you / we / they'), (1, 1, 2, 11, 3, 1, 2, 1, 'are'),
(1, 2, 1, 12, 0, 0, 3, 3, 'Examples'),
(1, 2, 1, 13, 1, 0, 3, 4, 'I am a student.'),
(1, 2, 1, 14, 2, 0, 3, 4, 'She is at home.'),
(1, 2, 1, 15, 3, 0, 3, 4, 'They are from Spain.'),
(1, 2, 2, 16, 0, 0, 4, 4, 'Short forms: I''m, he''s, she''s, it''s, we''re, you''re, they''re.'),
(101, 1, 1, 1, 0, 0, 9, 4, 'I + am; he, she, it + is; you, we, they + are'),
(2, 1, 1, 1, 0, 0, 0, 2, 'Present simple'),
(2, 1, 1, 2, 1, 0, 0, 4, '[present_simple]'),
(2, 1, 1, 3, 2, 0, 0, 4, 'We use the present simple for habits and routines. With he, she and it, the verb ends in -s.'),
(2, 1, 2, 4, 0, 0, 2, 0, 'Positive'), (2, 1, 2, 5, 0, 1, 2, 0, 'Negative'), (2, 1, 2, 6, 0, 2, 2, 0, 'Question'),
(2, 1, 2, 7, 1, 0, 2, 1, 'I play'), (2, 1, 2, 8, 1, 1, 2, 1, 'I don''t play'), (2, 1, 2, 9, 1, 2, 2, 1, 'Do I play?'),
(2, 1, 2, 10, 2, 0, 2, 1, 'she plays'), (2, 1, 2, 11, 2, 1, 2, 1, 'she doesn''t play'), (2, 1, 2, 12, 2, 2, 2, 1, 'Does she play?'),
(2, 2, 1, 13, 0, 0, 3, 4, 'Tom gets up at seven o''clock.'),
(2, 2, 1, 14, 1, 0, 3, 4, 'Does Anna like coffee? No, she doesn''t.'),
(102, 1, 1, 1, 0, 0, 9, 4, 'he, she, it: plays, doesn''t play, Does ... play?'),
(3, 1, 1, 1, 0, 0, 0, 2, 'Can and can''t'),
(3, 1, 1, 2, 1, 0, 0, 4, '[can]'),
(3, 1, 1, 3, 2, 0, 0, 4, 'Use can + verb to talk about ability. Can is the same for every person.'),
(3, 1, 2, 4, 0, 0, 3, 4, 'I can swim. He can''t drive.'),
(3, 1, 2, 5, 1, 0, 3, 4, 'Can you cook? Yes, I can.');

-- SpanType: 8 TRANS_ROW, 19 COLOR_TARGET, 22 COLOR_EX_1, 28 BOLD. Start and Length index the
-- cell's ContentData.
CREATE TABLE GRAMMAR_TUTORIAL_SPANS (TutId INTEGER, CellId INTEGER, Start INTEGER, Length INTEGER, SpanType INTEGER);
INSERT INTO GRAMMAR_TUTORIAL_SPANS VALUES
(1, 2, 0, 7, 8), (1, 3, 7, 2, 19), (1, 3, 11, 2, 19), (1, 3, 18, 3, 19),
(1, 13, 2, 2, 22), (1, 14, 4, 2, 22), (1, 15, 5, 3, 22), (1, 16, 0, 12, 28),
(101, 1, 4, 2, 19), (101, 1, 22, 2, 19), (101, 1, 42, 3, 19),
(2, 2, 0, 16, 8), (2, 3, 89, 2, 19), (2, 13, 4, 4, 22), (2, 14, 0, 4, 22), (2, 14, 31, 7, 22),
(102, 1, 13, 5, 19), (102, 1, 20, 7, 19), (102, 1, 34, 4, 19),
(3, 2, 0, 5, 8), (3, 3, 4, 3, 19), (3, 4, 2, 3, 22), (3, 4, 15, 5, 22);

-- One column per language of TranslationsManager.SupportedLanguages; keys are lower case.
CREATE TABLE MENU_GRAMMAR_TRANS (Id INTEGER PRIMARY KEY, Key TEXT, DE TEXT, RU TEXT, UK TEXT);
INSERT INTO MENU_GRAMMAR_TRANS VALUES
(1, 'starter', 'Einsteiger', 'Начальный уровень', 'Початковий рівень'),
(2, 'next_steps', 'Nächste Schritte', 'Следующие шаги', 'Наступні кроки'),
(3, 'to_be', 'Das Verb „to be“ (sein)', 'Глагол «to be» (быть)', 'Дієслово «to be» (бути)'),
(4, 'present_simple', 'Einfache Gegenwart', 'Простое настоящее время', 'Простий теперішній час'),
(5, 'vocabulary', 'Wortschatz', 'Словарный запас', 'Словниковий запас'),
(6, 'can', '„can“ (können)', '«can» (мочь, уметь)', '«can» (могти, вміти)'),
(7, 'past_simple', 'Einfache Vergangenheit', 'Простое прошедшее время', 'Простий минулий час'),
(8, 'statements', 'Aussagesätze', 'Утверждения', 'Твердження'),
(9, 'questions', 'Fragen', 'Вопросы', 'Питання'),
(10, 'pairs', 'Paare', 'Пары', 'Пари'),
(11, 'listening', 'Hörverstehen', 'Аудирование', 'Аудіювання'),
(12, 'corrections', 'Korrekturen', 'Исправления', 'Виправлення'),
(13, 'daily_routines', 'Tagesablauf', 'Распорядок дня', 'Розпорядок дня');

-- Where the device locale gives one of these, the default dialect is US English, otherwise GB.
CREATE TABLE COUNTRIES_EN_US (Country TEXT PRIMARY KEY);
INSERT INTO COUNTRIES_EN_US VALUES ('US'), ('PR'), ('GU'), ('VI'), ('AS'), ('MP'), ('UM'), ('PH'), ('LR'), ('MH'), ('FM'), ('PW');
CREATE TABLE LANGUAGES_EN_US (Language TEXT PRIMARY KEY);
INSERT INTO LANGUAGES_EN_US VALUES ('en'), ('es'), ('pt'), ('ja'), ('ko'), ('zh'), ('vi'), ('th'), ('tl');

-- The store id column is chosen per platform. Tag ALL unlocks every course.
CREATE TABLE PRODUCTS (Id INTEGER PRIMARY KEY, CourseId INTEGER, OrderId INTEGER, GoogleProductId TEXT, AppleProductId TEXT, IsActive INTEGER, AssociatedProductId INTEGER NOT NULL DEFAULT 0, Tag TEXT);
INSERT INTO PRODUCTS VALUES
(1, 2, 1, 'course_next_steps', 'course_next_steps', 1, 0, 'next_steps'),
(2, 0, 2, 'all_courses', 'all_courses', 1, 0, 'ALL');

-- AwardCondition: unit_total, unit_match, chapter_total, course_match (CourseId, or AwardValue -1
-- for the whole app), hour_total, perfect_score, speedy_time (seconds).
CREATE TABLE ACHIEVEMENTS (Id INTEGER PRIMARY KEY, PriorityOrder INTEGER, Title TEXT, ImageFilename TEXT, AwardCondition TEXT, AwardValue INTEGER, CourseId INTEGER,
 IsShowAward INTEGER, IsShowReviewDialogue INTEGER, FirebaseValue TEXT, IsAwarded INTEGER NOT NULL DEFAULT 0, Date TEXT);
INSERT INTO ACHIEVEMENTS (Id, PriorityOrder, Title, ImageFilename, AwardCondition, AwardValue, CourseId, IsShowAward, IsShowReviewDialogue, FirebaseValue) VALUES
(1, 1, 'First unit completed', 'award_rosette_red', 'unit_total', 1, 0, 1, 0, 'first_unit'),
(2, 2, 'Ten units completed', 'award_rosette_blue', 'unit_total', 10, 0, 1, 0, 'ten_units'),
(3, 3, 'Perfect score', 'award_cup', 'perfect_score', 100, 0, 1, 0, 'perfect_score'),
(4, 4, 'Finished in under a minute', 'award_challenge_one', 'speedy_time', 60, 0, 1, 0, 'speedy'),
(5, 5, 'First listening unit completed', 'award_challenge_two', 'unit_match', 4, 0, 1, 0, 'first_listening'),
(6, 6, 'First chapter completed', 'award_scroll_red', 'chapter_total', 1, 0, 1, 1, 'first_chapter'),
(7, 7, 'One hour of study', 'award_time_one', 'hour_total', 1, 0, 1, 0, 'one_hour'),
(8, 8, 'Starter course completed', 'award_scroll_green', 'course_match', 0, 1, 1, 1, 'course_starter'),
(9, 9, 'Next Steps course completed', 'award_scroll_blue', 'course_match', 0, 2, 1, 1, 'course_next_steps'),
(10, 10, 'All courses completed', 'award_scroll_purple', 'course_match', -1, 0, 1, 1, 'app_complete');

-- Defaults of every AppOptionEnum key; the user database ships the same rows, and a first start
-- copies them into a user APP_DATA that is empty.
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

COMMIT;
