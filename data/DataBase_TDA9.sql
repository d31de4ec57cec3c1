-- База данных TDA-9 (DataBase_TDA9.db): схема и словари.
-- Сборка создаёт из этого текста файл DataBase_TDA9.db рядом с TDA9.exe (sqlite3), когда его там нет.
-- Сценарии, шаблоны, конфигурации, адреса и результаты создаёт пользователь: их таблицы пусты.
--
-- Номера редакторов (ID_TYPE_EDIT, DataStruct.EditorsTypes):
--   0 - без редактора, 1 - строка, 2 - список (значения из запроса Table_QUERY),
--   3 - выбор из БД (шаблон), 7 - маска нормы, 9 - число (шаг DELTA),
--   10 - время в секундах (FORMAT_VAL), 11 - интервал времени (FORMAT_VAL).
-- Обновление (TYPE_UPDATE): 0 - цикл (переживает загрузку шаблона), 1 - шаблон (переживает смену задачи),
--   2 - задача.
-- Тип значения (TYPE_VALUE): 0 - строка, 1 - int, 2 - float, 4 - long (секунды),
--   5 - интервал времени, например 00ч00м-23ч59м.
-- Признак ID_MEAS: 0 - параметр, 1 - список параметров измерения, 2 - фаза сигнала, 3 - сигнал (вкл/откл).

PRAGMA encoding = 'UTF-8';

BEGIN TRANSACTION;

-- ---------------------------------------------------------------------------------------------
-- Словари

-- Дерево настроек цикла: родитель, потомок, задача (0 - все задачи)
CREATE TABLE Table_SECTION_CYCLE_SETT (
    ID_PARENT_PARAM INTEGER NOT NULL,
    ID_CHILD_PARAM INTEGER NOT NULL,
    ID_TASK INTEGER NOT NULL DEFAULT 0,
    ID_SORT INTEGER NOT NULL DEFAULT 0,
    NO_CHILD INTEGER NOT NULL DEFAULT 1,
    DEF_VAL TEXT NOT NULL DEFAULT '',
    MIN_VAL TEXT NOT NULL DEFAULT '',
    MAX_VAL TEXT NOT NULL DEFAULT '',
    DELTA TEXT NOT NULL DEFAULT '',
    ID_MEAS INTEGER NOT NULL DEFAULT 0,
    ID_STR_QUERY INTEGER NOT NULL DEFAULT 1,
    ID_COLOR INTEGER NOT NULL DEFAULT 1,
    STR_ADDSQL INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (ID_PARENT_PARAM, ID_CHILD_PARAM, ID_TASK)
);

-- Параметры цикла
CREATE TABLE Table_CYCLE_PARAM_SETT (
    ID_CYCLE_PARAM INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT '',
    TYPE_VALUE INTEGER NOT NULL DEFAULT 0,
    ID_TYPE_EDIT INTEGER NOT NULL DEFAULT 0,
    STR_DELIMITER TEXT NOT NULL DEFAULT '=',
    DEPEND_PARAM TEXT NOT NULL DEFAULT '',
    FORMAT_VAL TEXT NOT NULL DEFAULT '',
    TYPE_UPDATE INTEGER NOT NULL DEFAULT 2
);

-- Запросы списков значений: столбец 0 - название, столбец 1 - значение; аргументы @p0, @p1...
CREATE TABLE Table_QUERY (
    ID_STR_QUERY INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT '',
    TEXT_QUERY TEXT NOT NULL DEFAULT 'NULL',
    PARAM_QUERY TEXT NOT NULL DEFAULT ''
);

-- Цвета пунктов (RRGGBB)
CREATE TABLE Table_COLOR (
    ID_COLOR INTEGER PRIMARY KEY,
    CODE_COLOR TEXT NOT NULL DEFAULT '000000'
);

-- Параметры измерений; SIGNATURE - имя результата измерителя (Calc.SetResult)
CREATE TABLE Table_MEAS_PARAM (
    ID_PARAM INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT '',
    DIMENSION TEXT NOT NULL DEFAULT '',
    TYPE_PARAM INTEGER NOT NULL DEFAULT 0,
    ID_TYPE_EDIT INTEGER NOT NULL DEFAULT 0,
    MIN_VAL TEXT NOT NULL DEFAULT '',
    MAX_VAL TEXT NOT NULL DEFAULT '',
    DELTA TEXT NOT NULL DEFAULT '',
    X_MIN_VAL TEXT NOT NULL DEFAULT '',
    X_MAX_VAL TEXT NOT NULL DEFAULT '',
    SIZE INTEGER NOT NULL DEFAULT 1,
    TYPE_STAT INTEGER NOT NULL DEFAULT 0,
    SIGNATURE TEXT NOT NULL DEFAULT '',
    FORMAT_VAL TEXT NOT NULL DEFAULT '',
    LIST_FLAG_STATE INTEGER NOT NULL DEFAULT 3,
    LIST_SETT_PARAMS TEXT NOT NULL DEFAULT '',
    LIST_RES_PARAMS TEXT NOT NULL DEFAULT '',
    ID_NAME_AXIS_X INTEGER NOT NULL DEFAULT 1
);

-- Параметры измерений задачи и сигнала; в шаблонах и результатах ID_PARAM = ID + 10000
CREATE TABLE Table_TASK_MEASPARAM (
    ID INTEGER PRIMARY KEY,
    ID_TASK INTEGER NOT NULL,
    ID_SIGNAL INTEGER NOT NULL,
    ID_PARAM INTEGER NOT NULL,
    ID_RESULT INTEGER NOT NULL,
    ID_SORT INTEGER NOT NULL DEFAULT 0,
    DEF_FLAG_STATE INTEGER NOT NULL DEFAULT 2,
    DEF_NORM_H TEXT NOT NULL DEFAULT 'not use',
    DEF_NORM_L TEXT NOT NULL DEFAULT 'not use'
);

-- Оси X графиков
CREATE TABLE Table_AXIS_X (
    ID_NAME_AXIS_X INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT '',
    DIMENSION TEXT NOT NULL DEFAULT '',
    FORMAT_VAL TEXT NOT NULL DEFAULT ''
);

-- Задачи
CREATE TABLE Table_TASK (
    ID_TASK INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT ''
);

-- Направления
CREATE TABLE Table_DIRECT (
    ID_DIRECT INTEGER PRIMARY KEY,
    DIRECT_NAME TEXT NOT NULL DEFAULT ''
);

-- Зоны направлений
CREATE TABLE Table_DIRECTION_ZONE (
    ID_TYPE_DIRECT INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT ''
);

-- Типы АТС
CREATE TABLE Table_ATS_TYPE (
    ID_ATS_TYPE INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT ''
);

-- Диапазоны входа измерителя (Met_Max_L)
CREATE TABLE Table_MAX_LEV (
    VALUE INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT ''
);

-- ---------------------------------------------------------------------------------------------
-- Маски норм

-- Маска: точки "x;x;" и "y;y;"
CREATE TABLE Table_MASK (
    ID_MASK INTEGER PRIMARY KEY,
    NAME TEXT NOT NULL DEFAULT '',
    COMMENT TEXT NOT NULL DEFAULT '',
    CNT_POINT INTEGER NOT NULL DEFAULT 0,
    ARR_X TEXT NOT NULL DEFAULT '',
    ARR_Y TEXT NOT NULL DEFAULT '',
    PROTECT INTEGER NOT NULL DEFAULT 0,
    S_GUID TEXT NOT NULL DEFAULT '',
    LASTUPDATES TEXT
);

-- Привязка масок к задаче (0 - все), сигналу и параметру измерения (1000 - все)
CREATE TABLE Table_TASK_PARAM_MASK (
    ID_TASK INTEGER NOT NULL DEFAULT 0,
    ID_SIGNAL INTEGER NOT NULL DEFAULT 0,
    ID_PARAM INTEGER NOT NULL DEFAULT 1000,
    ID_MASK INTEGER NOT NULL,
    ID_SORT INTEGER NOT NULL DEFAULT 0
);

-- ---------------------------------------------------------------------------------------------
-- Шаблоны, сценарии, адреса, конфигурации графиков (создаёт программа)

CREATE TABLE Table_TEMPLATE (
    ID_TEMPLATE INTEGER PRIMARY KEY,
    S_GUID TEXT,
    NAME TEXT,
    COMMENT TEXT,
    PROTECT INTEGER DEFAULT 0,
    LASTUPDATES TEXT,
    ID_CONFIG INTEGER DEFAULT 0,
    ARHIV INTEGER DEFAULT 0
);

CREATE TABLE Table_TEMPLATE_CYCLE_PARAM (
    ID_TEMPLATE INTEGER NOT NULL,
    ID_PARENT INTEGER NOT NULL,
    ID_CYCLE_PARAM INTEGER NOT NULL,
    VALUE TEXT,
    PRIMARY KEY (ID_TEMPLATE, ID_PARENT, ID_CYCLE_PARAM)
);

CREATE TABLE Table_TEMPLATE_MEAS_PARAM (
    ID_TEMPLATE INTEGER NOT NULL,
    ID_PARAM INTEGER NOT NULL,
    FLAGS INTEGER,
    NORM_H TEXT,
    NORM_L TEXT,
    PRIMARY KEY (ID_TEMPLATE, ID_PARAM)
);

CREATE TABLE Table_SCN (
    ID_SCN INTEGER PRIMARY KEY,
    S_GUID TEXT,
    NAME TEXT,
    COMMENT TEXT,
    PROTECT INTEGER DEFAULT 0,
    LASTUPDATES TEXT
);

CREATE TABLE Table_SCN_TEMPLATE_ADDRESS (
    ID_SCN INTEGER NOT NULL,
    ID_TEMPLATE INTEGER,
    ID_ADDRESS_OUT INTEGER,
    ID_ADDRESS_IN INTEGER,
    NUM_CYCLE INTEGER
);

CREATE TABLE Table_ADDRESS (
    ID_ADDRESS INTEGER PRIMARY KEY,
    LIST_ELEM TEXT,
    VALUE TEXT
);

CREATE TABLE Table_ADDRESS_ELEM (
    ID_ADDRESS INTEGER NOT NULL,
    ID_ELEM_ADR INTEGER NOT NULL,
    VALUE TEXT,
    PRIMARY KEY (ID_ADDRESS, ID_ELEM_ADR)
);

CREATE TABLE Table_CONFIG (
    ID_CONFIG INTEGER PRIMARY KEY,
    NAME TEXT,
    S_GUID TEXT,
    LASTUPDATES TEXT
);

CREATE TABLE Table_CONFIG_PARAM (
    ID_CONFIG INTEGER NOT NULL,
    ID_SIGNAL INTEGER,
    ID_MEAS_PARAM INTEGER,
    ID_ATTR INTEGER,
    VALUE TEXT,
    NUM_ORDER INTEGER
);

-- ---------------------------------------------------------------------------------------------
-- Результаты измерений (создаёт программа)

CREATE TABLE Table_RES_SCN (
    ID_RES_SCN INTEGER PRIMARY KEY,
    ID_SCN INTEGER,
    DATETIME_START TEXT
);

CREATE TABLE Table_RES_CYCLE (
    ID_RESULT INTEGER PRIMARY KEY,
    ID_RES_SCN INTEGER,
    NUM_CYCLE INTEGER,
    NUM_CYCLE_REPEAT INTEGER,
    DATETIME_START TEXT,
    DATETIME_END TEXT,
    STR_RESULT TEXT
);

CREATE TABLE Table_RESULT (
    ID_RESULT INTEGER NOT NULL,
    ID_PARAM INTEGER NOT NULL,
    ID_ATTR INTEGER NOT NULL,
    VALUE TEXT,
    PRIMARY KEY (ID_RESULT, ID_PARAM, ID_ATTR)
);

CREATE TABLE Table_RESULT_VECT (
    ID_RESULT INTEGER NOT NULL,
    ID_PARAM INTEGER NOT NULL,
    ID_ATTR INTEGER NOT NULL,
    CNT INTEGER,
    VALUE TEXT,
    PRIMARY KEY (ID_RESULT, ID_PARAM, ID_ATTR)
);

-- =============================================================================================
-- Содержимое словарей

-- Задачи: 4 - измерения в канале, 101 - сервис анализатора
INSERT INTO Table_TASK VALUES (4, 'Измерения в канале ТЧ');
INSERT INTO Table_TASK VALUES (101, 'Сервис анализатора');
-- 3 - канал ТЧ между двумя комплексами: пассивный комплекс ждет сеанса модема DTMF от активного
INSERT INTO Table_TASK VALUES (3, 'Канал ТЧ между комплексами');

-- Цвета
INSERT INTO Table_COLOR VALUES (1, '000000');
INSERT INTO Table_COLOR VALUES (2, '000080');

-- Запросы списков (ID_STR_QUERY, NAME, TEXT_QUERY, PARAM_QUERY)
INSERT INTO Table_QUERY VALUES (1, 'NULL', 'NULL', '');
INSERT INTO Table_QUERY VALUES (2, 'GetOnOff', 'SELECT NAME, ID FROM (SELECT ''Откл'' AS NAME, 0 AS ID UNION ALL SELECT ''Вкл'', 1)', '');
INSERT INTO Table_QUERY VALUES (3, 'GetTask', 'SELECT NAME, ID_TASK FROM Table_TASK ORDER BY ID_TASK', '');
INSERT INTO Table_QUERY VALUES (4, 'GetMaxLev', 'SELECT NAME, VALUE FROM Table_MAX_LEV ORDER BY VALUE', '');

-- Оси X
-- 1: время суток у графиков результата во времени ("Инд Хрон"); 3: время в секундах у кривых.
INSERT INTO Table_AXIS_X VALUES (1, 'Время', 'ч:мин:с', 'HH:mm:ss');
INSERT INTO Table_AXIS_X VALUES (3, 'Время', 'с', '0.0');
INSERT INTO Table_AXIS_X VALUES (2, 'Частота', 'Гц', '0');

-- Диапазоны входа измерителя
INSERT INTO Table_MAX_LEV VALUES (0, '+20 дБм');
INSERT INTO Table_MAX_LEV VALUES (1, '0 дБм');
INSERT INTO Table_MAX_LEV VALUES (2, '-10 дБм');

-- Направления
INSERT INTO Table_DIRECT VALUES (1, 'А-Б и Б-А');
INSERT INTO Table_DIRECT VALUES (2, 'А-Б');
INSERT INTO Table_DIRECT VALUES (3, 'Б-А');

-- Зоны направлений
INSERT INTO Table_DIRECTION_ZONE VALUES (1, 'Местная');
INSERT INTO Table_DIRECTION_ZONE VALUES (2, 'Зоновая');
INSERT INTO Table_DIRECTION_ZONE VALUES (3, 'Междугородная');

-- Типы АТС
INSERT INTO Table_ATS_TYPE VALUES (1, 'Декадно-шаговая');
INSERT INTO Table_ATS_TYPE VALUES (2, 'Координатная');
INSERT INTO Table_ATS_TYPE VALUES (3, 'Электронная');

-- Параметры цикла (ID_CYCLE_PARAM, NAME, TYPE_VALUE, ID_TYPE_EDIT, STR_DELIMITER, DEPEND_PARAM, FORMAT_VAL, TYPE_UPDATE)
-- цикл и его разделы
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (2, 'Цикл', 0, 0, '=', '', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (3, 'Шаблон', 0, 3, '=', '', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (4, 'Исходящий (А)', 0, 0, '=', '', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (5, 'Входящий (Б)', 0, 0, '=', '', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (6, 'Результаты', 0, 0, '=', '6;', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (13, 'Параметры измерений', 0, 0, '', '', '', 1);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (14, 'Сигналы', 0, 0, '', '', '', 1);
-- параметры шаблона
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (16, 'Оператор связи', 0, 1, '=', '', '', 1);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (17, 'Задача', 1, 2, '=', '4;5;13;14;6;', '', 1);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (31, 'Интервал запуска', 5, 11, '=', '', '{0:00}ч{1:00}м', 1);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (33, 'Сообщение оператору', 0, 1, '=', '', '', 1);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (35, 'Число измерений', 1, 9, '=', '', '0', 1);
-- сигналы
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (58, 'Уровень 1 кГц', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (203, 'Шум', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (882, 'Калибровка измерителя +20 дБм', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (885, 'Калибровка измерителя 0 дБм', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (888, 'Калибровка измерителя -10 дБм', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (891, 'Калибровка генератора', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (913, 'Калибровка линии, трубка положена', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (916, 'Калибровка линии, трубка снята', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (900, 'Об анализаторе', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (923, 'Сброс поправок', 1, 2, '=', '', '', 2);
-- фазы сигналов
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (65, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (204, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (883, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (886, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (889, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (892, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (914, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (917, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (901, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (924, 'Настройки', 0, 0, '', '', '', 2);
-- параметры фаз
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (61, 'Длительность', 4, 10, '=', '', '{0:00}ч{1:00}м{2:00}с', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (202, 'Генератор', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (62, 'Уровень, дБм', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (63, 'Частота, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (64, 'Диапазон входа', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (926, 'Обнулить поправки', 1, 2, '=', '', '', 2);
-- опорные напряжения и токи калибровки линии: положительные и отрицательные точки
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (919, 'Напряжение +, В', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (920, 'Напряжение -, В', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (921, 'Ток + 1, мА', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (922, 'Ток - 1, мА', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (928, 'Ток + 2, мА', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (929, 'Ток - 2, мА', 2, 9, '=', '', '0.0', 2);
-- списки параметров измерения сигналов (они же разделы результатов)
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (66, 'Уровень 1 кГц', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (205, 'Шум', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (884, 'Калибровка измерителя +20 дБм', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (887, 'Калибровка измерителя 0 дБм', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (890, 'Калибровка измерителя -10 дБм', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (893, 'Калибровка генератора', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (915, 'Калибровка линии, трубка положена', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (918, 'Калибровка линии, трубка снята', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (902, 'Об анализаторе', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (925, 'Сброс поправок', 0, 0, '', '', '', 2);
-- атрибуты параметров измерения и результатов (раздел 83)
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (84, 'Норма верхн.', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (85, 'Норма нижн.', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (86, 'Значение', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (222, 'Класс', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (238, 'Норма', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (239, 'Норма расч.', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (240, 'Ось X', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (241, 'Мат. ожидание', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (242, 'СКО', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (507, 'Допуск верхн.', 0, 0, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (509, 'Допуск нижн.', 0, 0, '=', '', '', 2);
-- адрес исходящего (А) и входящего (Б) вызова: код и два номера (Form1.CalculateAddress)
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (168, 'Код', 1, 9, '=', '', '000', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (169, 'Номер', 0, 1, '=', '', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (170, 'Доб. номер', 0, 1, '=', '', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (171, 'Код', 1, 9, '=', '', '000', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (172, 'Номер', 0, 1, '=', '', '', 0);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (173, 'Доб. номер', 0, 1, '=', '', '', 0);
-- ступени уровня генератора фазы "уровень|длительность;" (редактор GenLevelsEdit)
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (785, 'Уровни генератора', 0, 8, '=', '', '', 2);
-- модем DTMF задачи 3: сигнал, его фаза и список параметров, уровни групп частот DTMF
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (870, 'Модем DTMF', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (871, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (872, 'Модем DTMF', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (705, 'Уровень НЧ, дБм', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (706, 'Уровень ВЧ, дБм', 2, 9, '=', '', '0.0', 2);

-- Дерево настроек (ID_PARENT_PARAM, ID_CHILD_PARAM, ID_TASK, ID_SORT, NO_CHILD, DEF_VAL, MIN_VAL, MAX_VAL, DELTA, ID_MEAS, ID_STR_QUERY, ID_COLOR, STR_ADDSQL)
-- цикл (2): шаблон, адреса, результаты
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (2, 3, 0, 1, 0, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (2, 4, 0, 2, 0, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (2, 5, 0, 3, 0, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (2, 6, 0, 4, 0, '', '', '', '', 0, 1, 1, 0);
-- адреса (4, 5): код и номера
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (4, 168, 0, 1, 1, '0', '0', '999', '1', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (4, 169, 0, 2, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (4, 170, 0, 3, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (5, 171, 0, 1, 1, '0', '0', '999', '1', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (5, 172, 0, 2, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (5, 173, 0, 3, 1, '', '', '', '', 0, 1, 1, 0);
-- шаблон (3): задача первой, затем параметры цикла и сигналы задачи (имя шаблона - объект в имени протокола)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (3, 17, 0, 1, 1, '4', '', '', '', 0, 3, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (3, 16, 0, 2, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (3, 31, 0, 3, 1, '00ч00м-23ч59м', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (3, 33, 0, 4, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (3, 35, 0, 5, 1, '1', '1', '9999', '1', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (3, 13, 0, 6, 0, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (3, 14, 0, 7, 0, '', '', '', '', 0, 1, 1, 0);
-- сигналы задачи 4
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 58, 4, 1, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 203, 4, 2, 0, '1', '', '', '', 3, 2, 2, 0);
-- уровень 1 кГц: фаза и список параметров измерения
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (58, 65, 4, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (58, 66, 4, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (65, 61, 4, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (65, 202, 4, 2, 1, '1', '', '', '', 0, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (65, 62, 4, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (65, 63, 4, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (65, 64, 4, 5, 1, '1', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (65, 785, 4, 6, 1, '', '', '', '', 0, 1, 2, 0);
-- шум: фаза без генератора и список параметров измерения
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (203, 204, 4, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (203, 205, 4, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (204, 61, 4, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (204, 202, 4, 2, 1, '0', '', '', '', 0, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (204, 62, 4, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (204, 63, 4, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (204, 64, 4, 5, 1, '2', '', '', '', 0, 4, 2, 0);
-- сигналы задачи 101: калибровки выключены, сведения об анализаторе включены (после калибровок)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 882, 101, 1, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 885, 101, 2, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 888, 101, 3, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 891, 101, 4, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 913, 101, 5, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 916, 101, 6, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 900, 101, 7, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 923, 101, 8, 0, '0', '', '', '', 3, 2, 2, 0);
-- калибровка измерителя, диапазон +20 дБм
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (882, 883, 101, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (882, 884, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (883, 61, 101, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (883, 202, 101, 2, 1, '0', '', '', '', 0, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (883, 62, 101, 3, 1, '5', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (883, 63, 101, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (883, 64, 101, 5, 1, '0', '', '', '', 0, 4, 2, 0);
-- калибровка измерителя, диапазон 0 дБм
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (885, 886, 101, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (885, 887, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (886, 61, 101, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (886, 202, 101, 2, 1, '0', '', '', '', 0, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (886, 62, 101, 3, 1, '-5', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (886, 63, 101, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (886, 64, 101, 5, 1, '1', '', '', '', 0, 4, 2, 0);
-- калибровка измерителя, диапазон -10 дБм
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (888, 889, 101, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (888, 890, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (889, 61, 101, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (889, 202, 101, 2, 1, '0', '', '', '', 0, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (889, 62, 101, 3, 1, '-20', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (889, 63, 101, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (889, 64, 101, 5, 1, '2', '', '', '', 0, 4, 2, 0);
-- калибровка генератора
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (891, 892, 101, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (891, 893, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (892, 61, 101, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (892, 202, 101, 2, 1, '1', '', '', '', 0, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (892, 62, 101, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (892, 63, 101, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (892, 64, 101, 5, 1, '1', '', '', '', 0, 4, 2, 0);
-- калибровка линии, трубка положена: опорное напряжение обеих полярностей
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (913, 914, 101, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (913, 915, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (914, 61, 101, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (914, 919, 101, 2, 1, '60', '0', '100', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (914, 920, 101, 3, 1, '-60', '-100', '0', '0.1', 0, 1, 2, 0);
-- калибровка линии, трубка снята: два опорных тока обеих полярностей
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (916, 917, 101, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (916, 918, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (917, 61, 101, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (917, 921, 101, 2, 1, '20', '0', '100', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (917, 922, 101, 3, 1, '-20', '-100', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (917, 928, 101, 4, 1, '60', '0', '100', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (917, 929, 101, 5, 1, '-60', '-100', '0', '0.1', 0, 1, 2, 0);
-- сведения об анализаторе: фаза без параметров
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (900, 901, 101, 1, 1, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (900, 902, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
-- сброс поправок калибровки
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (923, 924, 101, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (923, 925, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (924, 926, 101, 1, 1, '0', '', '', '', 0, 2, 2, 0);
-- результаты (6): списки параметров измерения включённых сигналов
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 66, 4, 1, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 205, 4, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 884, 101, 1, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 887, 101, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 890, 101, 3, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 893, 101, 4, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 915, 101, 5, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 918, 101, 6, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 902, 101, 7, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 925, 101, 8, 0, '', '', '', '', 1, 1, 2, 0);
-- атрибуты (83), в порядке показа
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 84, 0, 1, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 85, 0, 2, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 86, 0, 3, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 238, 0, 4, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 239, 0, 5, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 222, 0, 6, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 241, 0, 7, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 242, 0, 8, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 507, 0, 9, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 509, 0, 10, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (83, 240, 0, 11, 1, '', '', '', '', 0, 1, 1, 0);
-- задача 3: модем DTMF (сеанс связи комплексов), его фаза, список параметров и результаты
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 870, 3, 1, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (870, 871, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (870, 872, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (871, 61, 3, 1, 1, '60', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (871, 705, 3, 2, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (871, 706, 3, 3, 1, '-8', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (871, 64, 3, 4, 1, '1', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 872, 3, 1, 0, '', '', '', '', 1, 1, 2, 0);

-- Параметры измерений (ID_PARAM, NAME, DIMENSION, TYPE_PARAM, ID_TYPE_EDIT, MIN_VAL, MAX_VAL, DELTA, X_MIN_VAL, X_MAX_VAL,
--                      SIZE, TYPE_STAT, SIGNATURE, FORMAT_VAL, LIST_FLAG_STATE, LIST_SETT_PARAMS, LIST_RES_PARAMS, ID_NAME_AXIS_X)
INSERT INTO Table_MEAS_PARAM VALUES (1, 'Уровень', 'дБм', 0, 9, '-60', '20', '0.1', '', '', 1, 0, 'Signal_dBm', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (2, 'Частота', 'Гц', 0, 9, '0', '6400', '1', '', '', 1, 0, 'Freq_Hz', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (3, 'Затухание', 'дБ', 0, 9, '-30', '60', '0.1', '', '', 1, 0, 'Att_dB', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (4, 'Сигнал/шум', 'дБ', 0, 9, '0', '100', '0.1', '', '', 1, 0, 'SNR_dB', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (5, 'Шум', 'дБм', 0, 9, '-100', '0', '0.1', '', '', 1, 0, 'Noise_dBm', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (6, 'Псофометрический шум', 'дБмп', 0, 9, '-100', '0', '0.1', '', '', 1, 0, 'NoisePs_dBm', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (7, 'Спектр', 'дБм', 1, 7, '-120', '20', '10', '0', '6400', 256, 0, 'Spectr_dBm_25Hz', '0.0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (8, 'Серийный номер', '', 2, 0, '', '', '', '', '', 1, 0, 'NN_analyzer', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (9, 'Версия аппаратуры', '', 2, 0, '', '', '', '', '', 1, 0, 'VHARD_analyzer', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (10, 'Версия ПО', '', 2, 0, '', '', '', '', '', 1, 0, 'V_Soft_TDA9', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (11, 'Дата ПО', '', 2, 0, '', '', '', '', '', 1, 0, 'Date_Soft_TDA9', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (12, 'Версия ПЛИС', '', 2, 0, '', '', '', '', '', 1, 0, 'V_SOFT_FPGA', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (13, 'Калибровка', '', 2, 0, '', '', '', '', '', 1, 0, 'Calibrate_State', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (14, 'Дата калибровки', '', 2, 0, '', '', '', '', '', 1, 0, 'Calibrate_Date', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (15, 'Состояние', '', 2, 0, '', '', '', '', '', 1, 0, 'State_Signal', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (500, 'Напряжение +', 'В', 0, 9, '-100', '100', '0.1', '', '', 1, 0, 'PlusVoltage', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (501, 'Напряжение -', 'В', 0, 9, '-100', '100', '0.1', '', '', 1, 0, 'MinusVoltage', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (502, 'Ток + 1', 'мА', 0, 9, '-100', '100', '0.1', '', '', 1, 0, 'PlusAmper_1', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (503, 'Ток - 1', 'мА', 0, 9, '-100', '100', '0.1', '', '', 1, 0, 'MinusAmper_1', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (504, 'Ток + 2', 'мА', 0, 9, '-100', '100', '0.1', '', '', 1, 0, 'PlusAmper_2', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (505, 'Ток - 2', 'мА', 0, 9, '-100', '100', '0.1', '', '', 1, 0, 'MinusAmper_2', '0.00', 7, '84;85;', '84;85;238;', 1);

-- Параметры измерений задач и сигналов (ID, ID_TASK, ID_SIGNAL, ID_PARAM, ID_RESULT, ID_SORT, DEF_FLAG_STATE, DEF_NORM_H, DEF_NORM_L)
-- задача 4: уровень 1 кГц
INSERT INTO Table_TASK_MEASPARAM VALUES (1, 4, 58, 1, 66, 1, 2, '0', '-20');
INSERT INTO Table_TASK_MEASPARAM VALUES (2, 4, 58, 2, 66, 2, 2, '1030', '1010');
INSERT INTO Table_TASK_MEASPARAM VALUES (3, 4, 58, 3, 66, 3, 2, '1', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (4, 4, 58, 4, 66, 4, 2, '100', '30');
-- задача 4: шум (нормы спектра - маски, "0;" - без маски)
INSERT INTO Table_TASK_MEASPARAM VALUES (5, 4, 203, 5, 205, 1, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (6, 4, 203, 6, 205, 2, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (7, 4, 203, 7, 205, 3, 2, '0;', '0;');
-- задача 101: калибровки измерителя и генератора
INSERT INTO Table_TASK_MEASPARAM VALUES (8, 101, 882, 1, 884, 1, 2, '20', '-60');
INSERT INTO Table_TASK_MEASPARAM VALUES (9, 101, 882, 2, 884, 2, 2, '6400', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (10, 101, 885, 1, 887, 1, 2, '20', '-60');
INSERT INTO Table_TASK_MEASPARAM VALUES (11, 101, 885, 2, 887, 2, 2, '6400', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (12, 101, 888, 1, 890, 1, 2, '20', '-60');
INSERT INTO Table_TASK_MEASPARAM VALUES (13, 101, 888, 2, 890, 2, 2, '6400', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (14, 101, 891, 1, 893, 1, 2, '20', '-60');
INSERT INTO Table_TASK_MEASPARAM VALUES (15, 101, 891, 2, 893, 2, 2, '6400', '0');
-- задача 101: калибровки линии
INSERT INTO Table_TASK_MEASPARAM VALUES (500, 101, 913, 500, 915, 1, 2, '100', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (501, 101, 913, 501, 915, 2, 2, '0', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (502, 101, 913, 15, 915, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (503, 101, 916, 502, 918, 1, 2, '100', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (504, 101, 916, 503, 918, 2, 2, '0', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (505, 101, 916, 504, 918, 3, 2, '100', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (506, 101, 916, 505, 918, 4, 2, '0', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (507, 101, 916, 15, 918, 5, 2, 'not use', 'not use');
-- задача 101: сведения об анализаторе
INSERT INTO Table_TASK_MEASPARAM VALUES (16, 101, 900, 8, 902, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (17, 101, 900, 9, 902, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (18, 101, 900, 10, 902, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (19, 101, 900, 11, 902, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (20, 101, 900, 12, 902, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (21, 101, 900, 13, 902, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (22, 101, 900, 14, 902, 7, 2, 'not use', 'not use');
-- задача 101: сброс поправок
INSERT INTO Table_TASK_MEASPARAM VALUES (23, 101, 923, 15, 925, 1, 2, 'not use', 'not use');
-- задача 3: состояние сеанса модема DTMF
INSERT INTO Table_TASK_MEASPARAM VALUES (24, 3, 870, 15, 872, 1, 2, 'not use', 'not use');

-- Маски норм спектра шума (ID_MASK, NAME, COMMENT, CNT_POINT, ARR_X, ARR_Y, PROTECT, S_GUID, LASTUPDATES)
INSERT INTO Table_MASK VALUES (1, 'Шум: верхняя граница', 'Спектр шума -40 дБм', 2, '0;6400;', '-40;-40;', 0, '834079AE5787455DA4F7AA318572FC2A', '20120710000000');
INSERT INTO Table_MASK VALUES (2, 'Шум: нижняя граница', 'Спектр шума -110 дБм', 2, '0;6400;', '-110;-110;', 0, 'D9864C510B55479CBA17F69F78B21FAE', '20120710000000');

-- Привязка масок (ID_TASK, ID_SIGNAL, ID_PARAM, ID_MASK, ID_SORT)
INSERT INTO Table_TASK_PARAM_MASK VALUES (4, 203, 7, 1, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (4, 203, 7, 2, 2);

-- issue 19, one-unit kinds and the rows all kinds share: task 8; the direction of a TDA9 signal's
-- phases (25, over Table_DIRECT); near-end crosstalk 830 (task 8), echo 852, impedance 855 and
-- asymmetry 879 (task 3), each measured on the sending side of one unit; the cycle's call
-- statistics 500-502 of tasks 3 and 8 (MeterManage.Cycle_Measure_Calls, listed in the passport),
-- with the session's results (Results_Seans)
INSERT INTO Table_TASK VALUES (8, 'Четырёхпроводный канал ТЧ между комплексами');
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (25, 'Направление', 1, 2, '=', '', '', 2);
INSERT INTO Table_QUERY VALUES (10, 'GetDirect', 'SELECT DIRECT_NAME, ID_DIRECT FROM Table_DIRECT ORDER BY ID_DIRECT', '');
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (219, 'Импульс, с', 2, 9, '=', '', '0.000', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (220, 'Пауза, с', 2, 9, '=', '', '0.000', 2);
INSERT INTO Table_AXIS_X VALUES (10, 'Задержка', 'мс', '0');
INSERT INTO Table_AXIS_X VALUES (11, 'Время', 'мс', '0.0');
-- сигналы, их фазы ("Настройки") и списки параметров измерения
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (830, 'Переходное затухание на ближнем конце', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (831, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (832, 'Переходное затухание на ближнем конце', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (852, 'Эхо', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (853, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (854, 'Эхо', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (855, 'Входное сопротивление', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (856, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (857, 'Входное сопротивление', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (879, 'Асимметрия', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (880, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (881, 'Асимметрия', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (500, 'Вызовы', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (501, 'Качество', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (502, 'Сеанс', 0, 0, '', '', '', 2);
-- задача 8: переходное затухание на ближнем конце (передача с одного комплекса)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 830, 8, 11, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (830, 831, 8, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (830, 832, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (831, 61, 8, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (831, 25, 8, 2, 1, '2', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (831, 62, 8, 3, 1, '-10', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (831, 64, 8, 4, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 832, 8, 11, 0, '', '', '', '', 1, 1, 2, 0);
-- задача 3: эхо, входное сопротивление, асимметрия (двухпроводная линия, один комплекс)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 852, 3, 18, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (852, 853, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (852, 854, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (853, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (853, 25, 3, 2, 1, '2', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (853, 62, 3, 3, 1, '-10', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (853, 63, 3, 4, 1, '1020', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (853, 219, 3, 5, 1, '0.1', '0.02', '1', '0.01', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (853, 220, 3, 6, 1, '0.4', '0.1', '1', '0.01', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (853, 64, 3, 7, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 855, 3, 19, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (855, 856, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (855, 857, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (856, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (856, 25, 3, 2, 1, '2', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (856, 62, 3, 3, 1, '-10', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (856, 64, 3, 4, 1, '1', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 879, 3, 20, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (879, 880, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (879, 881, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (880, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (880, 25, 3, 2, 1, '2', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (880, 62, 3, 3, 1, '-10', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (880, 64, 3, 4, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 854, 3, 18, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 857, 3, 19, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 881, 3, 20, 0, '', '', '', '', 1, 1, 2, 0);
-- статистика вызовов цикла задач 3 и 8: списки параметров измерения шаблона (13) и их результаты (6)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 500, 3, 1, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 501, 3, 2, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 502, 3, 3, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 500, 8, 1, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 501, 8, 2, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 502, 8, 3, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 500, 3, 90, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 501, 3, 91, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 502, 3, 92, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 500, 8, 90, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 501, 8, 91, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 502, 8, 92, 0, '', '', '', '', 4, 1, 1, 0);
-- параметры измерений
INSERT INTO Table_MEAS_PARAM VALUES (100, 'Затухание по частоте', 'дБ', 3, 7, '-10', '90', '10', '0', '4000', 38, 0, 'AFR_dB_Hz', '0.0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (101, 'Модуль сопротивления', 'Ом', 3, 7, '0', '2000', '200', '0', '4000', 38, 0, 'Z_Om_Hz', '0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (102, 'Фаза сопротивления', 'град', 3, 7, '-90', '90', '30', '0', '4000', 38, 0, 'Ph_grd_Hz', '0.0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (103, 'Активное сопротивление', 'Ом', 3, 7, '0', '2000', '200', '0', '4000', 38, 0, 'R_Om_Hz', '0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (104, 'Реактивное сопротивление', 'Ом', 3, 7, '-1000', '1000', '200', '0', '4000', 38, 0, 'X_Om_Hz', '0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (105, 'Ёмкость', 'нФ', 3, 7, '0', '1000', '100', '0', '4000', 38, 0, 'C_Om_Hz', '0.0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (106, 'Индуктивность', 'мкГн', 3, 7, '0', '1000', '100', '0', '4000', 38, 0, 'L_Om_Hz', '0.0', 3, '84;85;', '84;85;238;', 2);
INSERT INTO Table_MEAS_PARAM VALUES (107, 'Эхо-сигнал', 'дБ', 3, 7, '-100', '0', '10', '-100', '400', 512, 0, 'Echo_dB', '0.0', 3, '84;85;', '84;85;238;', 11);
INSERT INTO Table_MEAS_PARAM VALUES (108, 'Затухание эха', 'дБ', 0, 9, '0', '100', '0.1', '', '', 1, 0, 'Echo_Att_dB', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (109, 'Задержка эха', 'мс', 0, 9, '0', '1000', '1', '', '', 1, 0, 'Echo_Delay_ms', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (110, 'Затухание эха по задержке', 'дБ', 5, 7, '0', '60', '10', '0', '400', 1, 0, 'Echo_Rate_dB', '0.0', 3, '84;85;', '84;85;238;', 10);
INSERT INTO Table_MEAS_PARAM VALUES (111, 'Запас затухания эха', 'дБ', 0, 9, '-60', '60', '0.1', '', '', 1, 0, 'ReservRate_dB', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (112, 'Осциллограмма', 'В', 3, 7, '-2', '2', '0.5', '0', '320', 4096, 0, 'Osc_V', '0.000', 3, '84;85;', '84;85;238;', 11);
INSERT INTO Table_MEAS_PARAM VALUES (113, 'Вызовов', '', 0, 9, '0', '100000', '1', '', '', 1, 1, 'Count_Calls_cnt', '0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (114, 'Состоялось', '', 0, 9, '0', '100000', '1', '', '', 1, 1, 'Count_AccessCalls_cnt', '0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (115, 'Потеряно', '', 0, 9, '0', '100000', '1', '', '', 1, 1, 'Count_LossCalls_cnt', '0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (116, 'Потери вызовов', '%', 0, 9, '0', '100', '0.1', '', '', 1, 1, 'QSM', '0.0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (117, 'Класс качества', '', 0, 9, '0', '10', '1', '', '', 1, 1, 'Class_Cycle_Out', '0', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (118, 'Результат вызова', '', 2, 0, '', '', '', '', '', 1, 1, 'Result_Call', '', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (119, 'Результаты сеанса', '', 2, 0, '', '', '', '', '', 1, 1, 'Results_Seans', '', 3, '', '', 1);
-- параметры измерений задач и сигналов; нормы векторов - маски
INSERT INTO Table_TASK_MEASPARAM VALUES (100, 8, 830, 100, 832, 1, 2, '0;', '10;');
INSERT INTO Table_TASK_MEASPARAM VALUES (101, 8, 830, 7, 832, 2, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (102, 8, 830, 15, 832, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (103, 3, 852, 108, 854, 1, 2, '100', '15');
INSERT INTO Table_TASK_MEASPARAM VALUES (104, 3, 852, 109, 854, 2, 2, '1000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (105, 3, 852, 111, 854, 3, 2, '60', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (106, 3, 852, 110, 854, 4, 2, '0;', '12;');
INSERT INTO Table_TASK_MEASPARAM VALUES (107, 3, 852, 107, 854, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (108, 3, 852, 112, 854, 6, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (109, 3, 852, 2, 854, 7, 2, '3400', '300');
INSERT INTO Table_TASK_MEASPARAM VALUES (110, 3, 852, 15, 854, 8, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (111, 3, 855, 101, 857, 1, 2, '13;', '14;');
INSERT INTO Table_TASK_MEASPARAM VALUES (112, 3, 855, 102, 857, 2, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (113, 3, 855, 103, 857, 3, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (114, 3, 855, 104, 857, 4, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (115, 3, 855, 105, 857, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (116, 3, 855, 106, 857, 6, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (117, 3, 855, 7, 857, 7, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (118, 3, 855, 15, 857, 8, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (119, 3, 879, 100, 881, 1, 2, '0;', '11;');
INSERT INTO Table_TASK_MEASPARAM VALUES (120, 3, 879, 7, 881, 2, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (121, 3, 879, 15, 881, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (122, 3, 500, 113, 500, 1, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (123, 3, 500, 114, 500, 2, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (124, 3, 500, 115, 500, 3, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (125, 3, 500, 116, 500, 4, 2, '10', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (126, 3, 501, 117, 501, 1, 2, '10', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (127, 3, 502, 118, 502, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (128, 3, 502, 119, 502, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (129, 8, 500, 113, 500, 1, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (130, 8, 500, 114, 500, 2, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (131, 8, 500, 115, 500, 3, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (132, 8, 500, 116, 500, 4, 2, '10', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (133, 8, 501, 117, 501, 1, 2, '10', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (134, 8, 502, 118, 502, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (135, 8, 502, 119, 502, 2, 2, 'not use', 'not use');
-- маски норм: переходное затухание и асимметрия не ниже порога, затухание эха по задержке, модуль
-- входного сопротивления в границах
INSERT INTO Table_MASK VALUES (10, 'Переходное затухание: нижняя граница', 'Не менее 55 дБ', 2, '0;4000;', '55;55;', 0, 'FE5F5453653E4C15B3BFF5397D3AE4DF', '20120710000000');
INSERT INTO Table_MASK VALUES (11, 'Асимметрия: нижняя граница', 'Не менее 40 дБ', 2, '0;4000;', '40;40;', 0, '8D0ACC9D0F7647A6AABF0F2C62E953D4', '20120710000000');
INSERT INTO Table_MASK VALUES (12, 'Эхо: нижняя граница', 'Затухание эха по задержке', 3, '0;25;100;', '10;21;42;', 0, '4ACAE4AF9F734F86985E75258098A70E', '20120710000000');
INSERT INTO Table_MASK VALUES (13, 'Сопротивление: верхняя граница', 'Не более 1000 Ом', 2, '0;4000;', '1000;1000;', 0, '3DB6C92F00AA4F5291B74B07AB643275', '20120710000000');
INSERT INTO Table_MASK VALUES (14, 'Сопротивление: нижняя граница', 'Не менее 400 Ом', 2, '0;4000;', '400;400;', 0, '5FDBEEC0C7134C36811DCBF0F8EA4323', '20120710000000');
INSERT INTO Table_TASK_PARAM_MASK VALUES (8, 830, 100, 10, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (3, 879, 100, 11, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (3, 852, 110, 12, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (3, 855, 101, 13, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (3, 855, 101, 14, 2);

-- ---------------------------------------------------------------------------------------------
-- issue 20, линия ТфОП и вызовы через станцию: занятие и освобождение линии, ответ станции,
-- набор номера, СКПВ и ответ вызываемого (TDA5G, TDA9, АО), занято, отбой, входящий вызов, СПВ
INSERT INTO Table_TASK VALUES (1, 'Нормирование вызова');
INSERT INTO Table_TASK VALUES (2, 'Вызов на занятый номер');
INSERT INTO Table_TASK VALUES (30, 'Ответ на вызов');

-- сигналы
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (263, 'Занятие линии', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (308, 'Освобождение линии', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (269, 'Ответ станции', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (272, 'Набор номера', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (275, 'СКПВ и ответ TDA5G', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (895, 'СКПВ и ответ TDA9', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (405, 'СКПВ и ответ АО', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (278, 'Занято', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (281, 'Отбой', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (400, 'Входящий вызов', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (933, 'Разговорный тракт с вызовом СПВ', 1, 2, '=', '', '', 2);
-- их фазы
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (264, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (309, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (270, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (273, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (276, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (896, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (406, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (279, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (282, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (401, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (934, 'Настройки', 0, 0, '', '', '', 2);
-- их списки параметров измерения (разделы результатов)
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (265, 'Занятие линии', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (310, 'Освобождение линии', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (271, 'Ответ станции', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (274, 'Набор номера', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (277, 'СКПВ и ответ TDA5G', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (897, 'СКПВ и ответ TDA9', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (407, 'СКПВ и ответ АО', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (280, 'Занято', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (283, 'Отбой', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (402, 'Входящий вызов', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (935, 'Разговорный тракт с вызовом СПВ', 0, 0, '', '', '', 2);
-- ответный тон АО (405): частота, наименьший уровень, длительность
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (408, 'Уровень тона АО, дБм', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (409, 'Частота тона АО, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (410, 'Длительность тона АО, с', 2, 9, '=', '', '0.00', 2);
-- номер, который набирает 272 в задачах 1-3: адрес входящего (Б) из полей 181-187 (Form1.CalculateAddress)
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (181, 'Номер абонента', 0, 1, '=', '', '', 0);
-- набор номера (272): импульсный (750) и тональный (770), номер - адрес входящего (Б)
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (750, 'Импульсный набор', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (752, 'Период импульсов, мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (753, 'Отношение разрыв/замыкание', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (754, 'Пауза перед цифрой, мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (755, 'Удержание линии (,), мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (770, 'Тональный набор (T)', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (772, 'Уровень НЧ, дБм', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (773, 'Уровень ВЧ, дБм', 2, 9, '=', '', '0.0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (774, 'Частота НЧ 1, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (775, 'Частота НЧ 2, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (776, 'Частота НЧ 3, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (777, 'Частота НЧ 4, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (778, 'Частота ВЧ 1, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (779, 'Частота ВЧ 2, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (780, 'Частота ВЧ 3, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (781, 'Частота ВЧ 4, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (782, 'Длительность тона, мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (783, 'Пауза, мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (784, 'Удержание линии (,), мс', 1, 9, '=', '', '0', 2);

-- сигналы задач: 1 - исходящий вызов по линии; 2 - вызов на занятый номер; 3 и 8 - вызов комплекса
-- TDA9 (выключены: задача 3 - канал между комплексами); 30 - пассивный ответ на вызов
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 263, 1, 1, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 308, 1, 3, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 933, 1, 2, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 269, 1, 4, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 272, 1, 5, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 275, 1, 6, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 405, 1, 7, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 278, 1, 8, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 281, 1, 9, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 269, 2, 1, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 272, 2, 2, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 278, 2, 3, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 269, 3, 2, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 272, 3, 3, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 895, 3, 4, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 281, 3, 5, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 269, 8, 2, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 272, 8, 3, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 895, 8, 4, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 281, 8, 5, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 400, 30, 1, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 281, 30, 2, 0, '1', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (5, 181, 1, 4, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (5, 181, 2, 4, 1, '', '', '', '', 0, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (5, 181, 3, 4, 1, '', '', '', '', 0, 1, 1, 0);
-- фаза (длительность, с) и список параметров каждого сигнала, во всех задачах
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (263, 264, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (263, 265, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (264, 61, 0, 1, 1, '9', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (308, 309, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (308, 310, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (309, 61, 0, 1, 1, '9', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (269, 270, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (269, 271, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (270, 61, 0, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (272, 273, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (272, 274, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (272, 750, 0, 3, 0, '', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (272, 770, 0, 4, 0, '', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (273, 61, 0, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (750, 752, 0, 1, 1, '100', '10', '1000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (750, 753, 0, 2, 1, '1.5', '0.5', '3', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (750, 754, 0, 3, 1, '700', '0', '2550', '10', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (750, 755, 0, 4, 1, '3000', '0', '30000', '100', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 772, 0, 1, 1, '-10', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 773, 0, 2, 1, '-8', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 774, 0, 3, 1, '697', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 775, 0, 4, 1, '770', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 776, 0, 5, 1, '852', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 777, 0, 6, 1, '941', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 778, 0, 7, 1, '1209', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 779, 0, 8, 1, '1336', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 780, 0, 9, 1, '1477', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 781, 0, 10, 1, '1633', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 782, 0, 11, 1, '80', '30', '513', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 783, 0, 12, 1, '70', '30', '513', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (770, 784, 0, 13, 1, '3000', '0', '30000', '100', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (275, 276, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (275, 277, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (276, 61, 0, 1, 1, '15', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (895, 896, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (895, 897, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (896, 61, 0, 1, 1, '30', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (405, 406, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (405, 407, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (406, 61, 0, 1, 1, '40', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (406, 409, 0, 2, 1, '1000', '650', '1100', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (406, 408, 0, 3, 1, '-30', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (406, 410, 0, 4, 1, '1', '0.2', '5', '0.01', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (278, 279, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (278, 280, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (279, 61, 0, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (281, 282, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (281, 283, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (282, 61, 0, 1, 1, '2', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (400, 401, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (400, 402, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (401, 61, 0, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (933, 934, 0, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (933, 935, 0, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (934, 61, 0, 1, 1, '20', '1', '86399', '1', 0, 1, 2, 0);
-- статистика вызовов задачи 1 и результат вызова задачи 30 (пассивный старт вызовы не считает):
-- в параметрах измерений шаблона (13) и в результатах (6)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 500, 1, 1, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 502, 1, 2, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (13, 502, 30, 1, 0, '', '', '', '', 4, 1, 1, 0);
-- результаты (6): списки параметров сигналов задач и статистика вызовов
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 500, 1, 1, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 502, 1, 2, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 265, 1, 3, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 310, 1, 4, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 935, 1, 5, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 271, 1, 6, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 274, 1, 7, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 277, 1, 8, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 407, 1, 9, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 280, 1, 10, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 283, 1, 11, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 271, 2, 1, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 274, 2, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 280, 2, 3, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 271, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 274, 3, 3, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 897, 3, 4, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 283, 3, 5, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 271, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 274, 8, 3, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 897, 8, 4, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 283, 8, 5, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 502, 30, 1, 0, '', '', '', '', 4, 1, 1, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 402, 30, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 283, 30, 3, 0, '', '', '', '', 1, 1, 2, 0);

-- результаты измерителей линии и вызова (SIGNATURE - имя Calc.SetResult); TYPE_STAT 1 - статистика цикла
INSERT INTO Table_MEAS_PARAM VALUES (400, 'Напряжение TG', 'В', 0, 9, '-150', '150', '0.1', '', '', 1, 0, 'TG_V', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (401, 'Напряжение RG', 'В', 0, 9, '-150', '150', '0.1', '', '', 1, 0, 'RG_V', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (402, 'Напряжение RT', 'В', 0, 9, '-150', '150', '0.1', '', '', 1, 0, 'RT_V', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (403, 'Ток шлейфа', 'мА', 0, 9, '-150', '150', '0.1', '', '', 1, 0, 'I_mA', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (404, 'Задержка ответа станции', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'OS_Delay_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (405, 'Частота ответа станции', 'Гц', 0, 9, '0', '3400', '1', '', '', 1, 0, 'OS_Freq_Hz', '0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (406, 'Уровень ответа станции', 'дБм', 0, 9, '-70', '20', '0.1', '', '', 1, 0, 'OS_Signal_dBm', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (407, 'Сигнал/шум ответа станции', 'дБ', 0, 9, '0', '100', '0.1', '', '', 1, 0, 'OS_SNR_dB', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (408, 'Время', 'с', 0, 9, '0', '86400', '0.1', '', '', 1, 0, 'Timer_s', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (409, 'Задержка СКПВ', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'SKPV_Delay_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (410, 'Частота СКПВ', 'Гц', 0, 9, '0', '3400', '1', '', '', 1, 0, 'SKPV_Freq_Hz', '0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (411, 'Уровень СКПВ', 'дБм', 0, 9, '-70', '20', '0.1', '', '', 1, 0, 'SKPV_Signal_dBm', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (412, 'Посылка СКПВ', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'SKPV_Pulse1_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (413, 'Период СКПВ', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'SKPV_Period_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (414, 'Задержка тона АО', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'AO_Delay_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (415, 'Частота тона АО', 'Гц', 0, 9, '0', '3400', '1', '', '', 1, 0, 'AO_Freq_Hz', '0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (416, 'Уровень тона АО', 'дБм', 0, 9, '-70', '20', '0.1', '', '', 1, 0, 'AO_Signal_dBm', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (417, 'Длительность тона АО', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'AO_Pulse1_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (418, 'Задержка сигнала Занято', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'Busy_Delay_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (419, 'Время отключения', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'Tm_DisConnect', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (420, 'Частота сигнала Занято', 'Гц', 0, 9, '0', '3400', '1', '', '', 1, 0, 'Busy_Freq_Hz', '0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (421, 'Уровень сигнала Занято', 'дБм', 0, 9, '-70', '20', '0.1', '', '', 1, 0, 'Busy_Signal_dBm', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (422, 'Период сигнала Занято', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'Busy_Period_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (424, 'Напряжение при вызове', 'В', 0, 9, '-150', '150', '0.1', '', '', 1, 0, 'RT_CALL_V', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (425, 'Напряжение между посылками', 'В', 0, 9, '-150', '150', '0.1', '', '', 1, 0, 'RT_LINE_V', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (426, 'Вызывное напряжение', 'В', 0, 9, '0', '200', '0.1', '', '', 1, 0, 'Ampl_U_V', '0.0', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (427, 'Период посылок вызова', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'SPV_Period_s', '0.00', 3, '', '', 1);
INSERT INTO Table_MEAS_PARAM VALUES (428, 'Посылка вызова', 'с', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'SPV_Pulse_s', '0.00', 3, '', '', 1);

-- параметры измерений сигналов задач (ID, ID_TASK, ID_SIGNAL, ID_PARAM, ID_RESULT, ID_SORT, ...)
-- задача 1
INSERT INTO Table_TASK_MEASPARAM VALUES (400, 1, 263, 400, 265, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (401, 1, 263, 401, 265, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (402, 1, 263, 402, 265, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (403, 1, 308, 400, 310, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (404, 1, 308, 401, 310, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (405, 1, 308, 402, 310, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (406, 1, 308, 403, 310, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (407, 1, 933, 424, 935, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (408, 1, 933, 425, 935, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (409, 1, 933, 426, 935, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (410, 1, 933, 2, 935, 4, 2, '30', '20');
INSERT INTO Table_TASK_MEASPARAM VALUES (411, 1, 933, 427, 935, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (412, 1, 933, 428, 935, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (413, 1, 269, 404, 271, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (414, 1, 269, 405, 271, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (415, 1, 269, 406, 271, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (416, 1, 269, 407, 271, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (417, 1, 272, 408, 274, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (418, 1, 275, 409, 277, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (419, 1, 275, 410, 277, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (420, 1, 275, 411, 277, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (421, 1, 275, 412, 277, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (422, 1, 275, 413, 277, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (423, 1, 405, 409, 407, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (424, 1, 405, 410, 407, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (425, 1, 405, 411, 407, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (426, 1, 405, 412, 407, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (427, 1, 405, 413, 407, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (428, 1, 405, 414, 407, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (429, 1, 405, 415, 407, 7, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (430, 1, 405, 416, 407, 8, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (431, 1, 405, 417, 407, 9, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (432, 1, 278, 418, 280, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (433, 1, 278, 419, 280, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (434, 1, 278, 420, 280, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (435, 1, 278, 421, 280, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (436, 1, 278, 422, 280, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (437, 1, 500, 113, 500, 1, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (438, 1, 500, 114, 500, 2, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (439, 1, 500, 115, 500, 3, 2, '100000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (440, 1, 502, 118, 502, 1, 2, 'not use', 'not use');
-- задача 2
INSERT INTO Table_TASK_MEASPARAM VALUES (441, 2, 269, 404, 271, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (442, 2, 269, 405, 271, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (443, 2, 269, 406, 271, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (444, 2, 269, 407, 271, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (445, 2, 272, 408, 274, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (446, 2, 278, 418, 280, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (447, 2, 278, 419, 280, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (448, 2, 278, 420, 280, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (449, 2, 278, 421, 280, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (450, 2, 278, 422, 280, 5, 2, 'not use', 'not use');
-- задачи 3 и 8
INSERT INTO Table_TASK_MEASPARAM VALUES (451, 3, 269, 404, 271, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (452, 3, 269, 405, 271, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (453, 3, 269, 406, 271, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (454, 3, 269, 407, 271, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (455, 3, 272, 408, 274, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (456, 3, 895, 409, 897, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (457, 3, 895, 410, 897, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (458, 3, 895, 411, 897, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (459, 3, 895, 412, 897, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (460, 3, 895, 413, 897, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (461, 8, 269, 404, 271, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (462, 8, 269, 405, 271, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (463, 8, 269, 406, 271, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (464, 8, 269, 407, 271, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (465, 8, 272, 408, 274, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (466, 8, 895, 409, 897, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (467, 8, 895, 410, 897, 2, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (468, 8, 895, 411, 897, 3, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (469, 8, 895, 412, 897, 4, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (470, 8, 895, 413, 897, 5, 2, 'not use', 'not use');
-- задача 30
INSERT INTO Table_TASK_MEASPARAM VALUES (471, 30, 400, 408, 402, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (472, 30, 502, 118, 502, 1, 2, 'not use', 'not use');
-- отбой (281): время шага во всех его задачах
INSERT INTO Table_TASK_MEASPARAM VALUES (473, 1, 281, 408, 283, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (474, 3, 281, 408, 283, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (475, 8, 281, 408, 283, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (476, 30, 281, 408, 283, 1, 2, 'not use', 'not use');
-- issue 19, two-unit level and spectrum kinds: the 1 kHz level (840, 800), the level steps O.132
-- (843, 809), O.131 (861, 812) and O.42 (864, 815), the multitone frequency response (846, 803), the
-- noise (858, 806) and the echo between two units (849); task 3 (870) and task 8 (821) pair them with
-- the far unit by the DTMF modem session.
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (80, 'Опорная частота АЧХ, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_AXIS_X VALUES (20, 'Уровень', 'дБм0', '0.0');
INSERT INTO Table_MEAS_PARAM VALUES (200, 'Затухание по уровню', 'дБ', 3, 7, '-10', '30', '10', '-60', '10', 3, 0, 'AmplCh_dBm0_dBm0', '0.00', 3, '84;85;', '84;85;238;', 20);
INSERT INTO Table_MEAS_PARAM VALUES (201, 'Сигнал/шум по уровню', 'дБ', 3, 7, '0', '100', '10', '-60', '10', 3, 0, 'SNR_dB_dBm0', '0.0', 3, '84;85;', '84;85;238;', 20);
INSERT INTO Table_MEAS_PARAM VALUES (202, 'Искажения 2-го порядка', '%', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'K2_prc', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (203, 'Искажения 3-го порядка', '%', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'K3_prc', '0.00', 7, '84;85;', '84;85;238;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (204, 'Искажения 3-го порядка по уровню', '%', 3, 7, '0', '10', '1', '-60', '10', 3, 0, 'K3_prc_dBm0', '0.00', 3, '84;85;', '84;85;238;', 20);
INSERT INTO Table_MEAS_PARAM VALUES (205, 'Групповое время', 'мс', 3, 7, '-5', '5', '1', '0', '4000', 38, 0, 'GrD_ms_Hz', '0.00', 3, '84;85;', '84;85;238;', 2);
-- сигналы, их фазы ("Настройки") и списки параметров измерения
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (840, 'Уровень 1 кГц', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (841, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (842, 'Уровень 1 кГц', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (843, 'Амплитудная характеристика', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (844, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (845, 'Амплитудная характеристика', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (846, 'Частотные характеристики', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (847, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (848, 'Частотные характеристики', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (849, 'Эхо между комплексами', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (850, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (851, 'Эхо между комплексами', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (858, 'Шум', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (859, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (860, 'Шум', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (861, 'Шум квантования', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (862, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (863, 'Шум квантования', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (864, 'Нелинейные искажения', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (865, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (866, 'Нелинейные искажения', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (800, 'Уровень 1 кГц', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (801, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (802, 'Уровень 1 кГц', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (809, 'Амплитудная характеристика', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (810, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (811, 'Амплитудная характеристика', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (803, 'Частотные характеристики', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (804, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (805, 'Частотные характеристики', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (806, 'Шум', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (807, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (808, 'Шум', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (812, 'Шум квантования', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (813, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (814, 'Шум квантования', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (815, 'Нелинейные искажения', 1, 2, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (816, 'Настройки', 0, 0, '', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (817, 'Нелинейные искажения', 0, 0, '', '', '', 2);

-- Уровень 1 кГц (840, задача 3)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 840, 3, 21, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (840, 841, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (840, 842, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (841, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (841, 25, 3, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (841, 62, 3, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (841, 63, 3, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (841, 64, 3, 5, 1, '1', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 842, 3, 21, 0, '', '', '', '', 1, 1, 2, 0);
-- Амплитудная характеристика (843, задача 3)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 843, 3, 22, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (843, 844, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (843, 845, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (844, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (844, 25, 3, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (844, 62, 3, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (844, 63, 3, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (844, 785, 3, 5, 1, '-30|10;-20|10;-10|10;', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (844, 64, 3, 6, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 845, 3, 22, 0, '', '', '', '', 1, 1, 2, 0);
-- Частотные характеристики (846, задача 3)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 846, 3, 23, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (846, 847, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (846, 848, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (847, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (847, 25, 3, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (847, 62, 3, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (847, 80, 3, 4, 1, '1000', '0', '3800', '100', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (847, 64, 3, 5, 1, '1', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 848, 3, 23, 0, '', '', '', '', 1, 1, 2, 0);
-- Эхо между комплексами (849, задача 3)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 849, 3, 24, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (849, 850, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (849, 851, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (850, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (850, 25, 3, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (850, 62, 3, 3, 1, '-10', '-60', '0', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (850, 63, 3, 4, 1, '1020', '300', '3400', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (850, 219, 3, 5, 1, '0.1', '0.02', '1', '0.01', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (850, 220, 3, 6, 1, '0.5', '0.3', '1', '0.01', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (850, 64, 3, 7, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 851, 3, 24, 0, '', '', '', '', 1, 1, 2, 0);
-- Шум (858, задача 3)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 858, 3, 25, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (858, 859, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (858, 860, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (859, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (859, 64, 3, 2, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 860, 3, 25, 0, '', '', '', '', 1, 1, 2, 0);
-- Шум квантования (861, задача 3)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 861, 3, 26, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (861, 862, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (861, 863, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (862, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (862, 25, 3, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (862, 62, 3, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (862, 785, 3, 4, 1, '-30|10;-20|10;-10|10;', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (862, 64, 3, 5, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 863, 3, 26, 0, '', '', '', '', 1, 1, 2, 0);
-- Нелинейные искажения (864, задача 3)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 864, 3, 27, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (864, 865, 3, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (864, 866, 3, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (865, 61, 3, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (865, 25, 3, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (865, 62, 3, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (865, 785, 3, 4, 1, '-30|10;-20|10;-10|10;', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (865, 64, 3, 5, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 866, 3, 27, 0, '', '', '', '', 1, 1, 2, 0);
-- Уровень 1 кГц (800, задача 8)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 800, 8, 12, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (800, 801, 8, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (800, 802, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (801, 61, 8, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (801, 25, 8, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (801, 62, 8, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (801, 63, 8, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (801, 64, 8, 5, 1, '1', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 802, 8, 12, 0, '', '', '', '', 1, 1, 2, 0);
-- Амплитудная характеристика (809, задача 8)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 809, 8, 13, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (809, 810, 8, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (809, 811, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (810, 61, 8, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (810, 25, 8, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (810, 62, 8, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (810, 63, 8, 4, 1, '1020', '50', '6000', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (810, 785, 8, 5, 1, '-30|10;-20|10;-10|10;', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (810, 64, 8, 6, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 811, 8, 13, 0, '', '', '', '', 1, 1, 2, 0);
-- Частотные характеристики (803, задача 8)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 803, 8, 14, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (803, 804, 8, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (803, 805, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (804, 61, 8, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (804, 25, 8, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (804, 62, 8, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (804, 80, 8, 4, 1, '1000', '0', '3800', '100', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (804, 64, 8, 5, 1, '1', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 805, 8, 14, 0, '', '', '', '', 1, 1, 2, 0);
-- Шум (806, задача 8)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 806, 8, 15, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (806, 807, 8, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (806, 808, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (807, 61, 8, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (807, 64, 8, 2, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 808, 8, 15, 0, '', '', '', '', 1, 1, 2, 0);
-- Шум квантования (812, задача 8)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 812, 8, 16, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (812, 813, 8, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (812, 814, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (813, 61, 8, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (813, 25, 8, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (813, 62, 8, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (813, 785, 8, 4, 1, '-30|10;-20|10;-10|10;', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (813, 64, 8, 5, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 814, 8, 16, 0, '', '', '', '', 1, 1, 2, 0);
-- Нелинейные искажения (815, задача 8)
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (14, 815, 8, 17, 0, '0', '', '', '', 3, 2, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (815, 816, 8, 1, 0, '', '', '', '', 2, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (815, 817, 8, 2, 0, '', '', '', '', 1, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (816, 61, 8, 1, 1, '10', '1', '86399', '1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (816, 25, 8, 2, 1, '1', '', '', '', 0, 10, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (816, 62, 8, 3, 1, '-10', '-60', '10', '0.1', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (816, 785, 8, 4, 1, '-30|10;-20|10;-10|10;', '', '', '', 0, 1, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (816, 64, 8, 5, 1, '2', '', '', '', 0, 4, 2, 0);
INSERT INTO Table_SECTION_CYCLE_SETT VALUES (6, 817, 8, 17, 0, '', '', '', '', 1, 1, 2, 0);

INSERT INTO Table_TASK_MEASPARAM VALUES (200, 3, 840, 1, 842, 1, 2, '0', '-20');
INSERT INTO Table_TASK_MEASPARAM VALUES (201, 3, 840, 2, 842, 2, 2, '1030', '1010');
INSERT INTO Table_TASK_MEASPARAM VALUES (202, 3, 840, 3, 842, 3, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (203, 3, 840, 4, 842, 4, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (204, 3, 840, 15, 842, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (205, 3, 843, 1, 845, 1, 2, '0', '-50');
INSERT INTO Table_TASK_MEASPARAM VALUES (206, 3, 843, 3, 845, 2, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (207, 3, 843, 4, 845, 3, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (208, 3, 843, 200, 845, 4, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (209, 3, 843, 201, 845, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (210, 3, 843, 15, 845, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (211, 3, 846, 1, 848, 1, 2, '0', '-20');
INSERT INTO Table_TASK_MEASPARAM VALUES (212, 3, 846, 3, 848, 2, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (213, 3, 846, 4, 848, 3, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (214, 3, 846, 100, 848, 4, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (215, 3, 846, 205, 848, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (216, 3, 846, 15, 848, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (217, 3, 849, 108, 851, 1, 2, '100', '15');
INSERT INTO Table_TASK_MEASPARAM VALUES (218, 3, 849, 109, 851, 2, 2, '1000', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (219, 3, 849, 111, 851, 3, 2, '60', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (220, 3, 849, 110, 851, 4, 2, '0;', '12;');
INSERT INTO Table_TASK_MEASPARAM VALUES (221, 3, 849, 107, 851, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (222, 3, 849, 15, 851, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (223, 3, 858, 5, 860, 1, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (224, 3, 858, 6, 860, 2, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (225, 3, 858, 7, 860, 3, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (226, 3, 861, 1, 863, 1, 2, '0', '-50');
INSERT INTO Table_TASK_MEASPARAM VALUES (227, 3, 861, 5, 863, 2, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (228, 3, 861, 4, 863, 3, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (229, 3, 861, 201, 863, 4, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (230, 3, 861, 200, 863, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (231, 3, 861, 15, 863, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (232, 3, 864, 1, 866, 1, 2, '0', '-50');
INSERT INTO Table_TASK_MEASPARAM VALUES (233, 3, 864, 3, 866, 2, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (234, 3, 864, 202, 866, 3, 2, '5', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (235, 3, 864, 203, 866, 4, 2, '5', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (236, 3, 864, 204, 866, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (237, 3, 864, 200, 866, 6, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (238, 3, 864, 15, 866, 7, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (239, 8, 800, 1, 802, 1, 2, '0', '-20');
INSERT INTO Table_TASK_MEASPARAM VALUES (240, 8, 800, 2, 802, 2, 2, '1030', '1010');
INSERT INTO Table_TASK_MEASPARAM VALUES (241, 8, 800, 3, 802, 3, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (242, 8, 800, 4, 802, 4, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (243, 8, 800, 15, 802, 5, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (244, 8, 809, 1, 811, 1, 2, '0', '-50');
INSERT INTO Table_TASK_MEASPARAM VALUES (245, 8, 809, 3, 811, 2, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (246, 8, 809, 4, 811, 3, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (247, 8, 809, 200, 811, 4, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (248, 8, 809, 201, 811, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (249, 8, 809, 15, 811, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (250, 8, 803, 1, 805, 1, 2, '0', '-20');
INSERT INTO Table_TASK_MEASPARAM VALUES (251, 8, 803, 3, 805, 2, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (252, 8, 803, 4, 805, 3, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (253, 8, 803, 100, 805, 4, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (254, 8, 803, 205, 805, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (255, 8, 803, 15, 805, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (256, 8, 806, 5, 808, 1, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (257, 8, 806, 6, 808, 2, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (258, 8, 806, 7, 808, 3, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (259, 8, 812, 1, 814, 1, 2, '0', '-50');
INSERT INTO Table_TASK_MEASPARAM VALUES (260, 8, 812, 5, 814, 2, 2, '-40', '-100');
INSERT INTO Table_TASK_MEASPARAM VALUES (261, 8, 812, 4, 814, 3, 2, '100', '30');
INSERT INTO Table_TASK_MEASPARAM VALUES (262, 8, 812, 201, 814, 4, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (263, 8, 812, 200, 814, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (264, 8, 812, 15, 814, 6, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (265, 8, 815, 1, 817, 1, 2, '0', '-50');
INSERT INTO Table_TASK_MEASPARAM VALUES (266, 8, 815, 3, 817, 2, 2, '10', '-1');
INSERT INTO Table_TASK_MEASPARAM VALUES (267, 8, 815, 202, 817, 3, 2, '5', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (268, 8, 815, 203, 817, 4, 2, '5', '0');
INSERT INTO Table_TASK_MEASPARAM VALUES (269, 8, 815, 204, 817, 5, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (270, 8, 815, 200, 817, 6, 2, '0;', '0;');
INSERT INTO Table_TASK_MEASPARAM VALUES (271, 8, 815, 15, 817, 7, 2, 'not use', 'not use');

INSERT INTO Table_TASK_PARAM_MASK VALUES (3, 849, 110, 12, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (3, 858, 7, 1, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (3, 858, 7, 2, 2);
INSERT INTO Table_TASK_PARAM_MASK VALUES (8, 806, 7, 1, 1);
INSERT INTO Table_TASK_PARAM_MASK VALUES (8, 806, 7, 2, 2);

-- issue 19, DTMF, modem and P.862 kinds: DTMF 818 (task 8) and 867 (task 3) between two units and
-- 700 in one unit (tasks 6, 27, 28); the DTMF modem 821 of task 8 and the form of the passive
-- unit's results 824/873; P.862 speech quality by file transfer, 827 (task 8) and 876 (task 3)
-- between two units, 837 in one unit, on the reference signal P862\NN.raw (836)
INSERT INTO Table_TASK VALUES (6, 'Четырёхпроводный канал ТЧ');
INSERT INTO Table_TASK VALUES (27, 'Четырёхпроводный канал ТЧ, вариант 2');
INSERT INTO Table_TASK VALUES (28, 'Четырёхпроводный канал ТЧ, вариант 3');
INSERT INTO Table_AXIS_X VALUES (30, 'Номер символа', '', '0');
-- сигналы: X, фаза X+1 ("Настройки"), список параметров измерения X+2
WITH s(id, name) AS (VALUES (700, 'DTMF'), (818, 'DTMF'), (867, 'DTMF'), (821, 'Модем DTMF'),
    (824, 'Бланк ответа'), (873, 'Бланк ответа'), (827, 'Качество речи P.862'), (837, 'Качество речи P.862'),
    (876, 'Качество речи P.862'))
INSERT INTO Table_CYCLE_PARAM_SETT SELECT id, name, 1, 2, '=', '', '', 2 FROM s
    UNION ALL SELECT id + 1, 'Настройки', 0, 0, '', '', '', 2 FROM s
    UNION ALL SELECT id + 2, name, 0, 0, '', '', '', 2 FROM s;
-- параметры фаз: символы DTMF, частоты групп (клавиатура 1 2 3 A / 4 5 6 B / 7 8 9 C / * 0 # D),
-- импульс, пауза и пауза запятой; номер файла P.862, его уровень, частота, к которой отнесена АЧХ
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (703, 'Символы', 0, 1, '=', '', '', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (707, 'Частота НЧ 1, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (708, 'Частота НЧ 2, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (709, 'Частота НЧ 3, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (710, 'Частота НЧ 4, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (711, 'Частота ВЧ 1, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (712, 'Частота ВЧ 2, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (713, 'Частота ВЧ 3, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (714, 'Частота ВЧ 4, Гц', 2, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (715, 'Импульс, мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (716, 'Пауза, мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (717, 'Пауза запятой, мс', 1, 9, '=', '', '0', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (836, 'Файл P.862', 1, 9, '=', '', '00', 2);
INSERT INTO Table_CYCLE_PARAM_SETT VALUES (899, 'Уровень файла, дБм', 2, 9, '=', '', '0.0', 2);
-- сигналы задач (по умолчанию в задачах 3 и 8 включён только модем) и их результаты (6)
WITH s(id, task, sort, def) AS (VALUES (867, 3, 31, '0'), (876, 3, 32, '0'), (873, 3, 99, '0'),
    (821, 8, 1, '1'), (818, 8, 31, '0'), (827, 8, 32, '0'), (824, 8, 99, '0'),
    (700, 6, 1, '1'), (837, 6, 2, '1'), (700, 27, 1, '1'), (837, 27, 2, '1'), (700, 28, 1, '1'), (837, 28, 2, '1'))
INSERT INTO Table_SECTION_CYCLE_SETT SELECT 14, id, task, sort, 0, def, '', '', '', 3, 2, 2, 0 FROM s
    UNION ALL SELECT id, id + 1, task, 1, 0, '', '', '', '', 2, 1, 2, 0 FROM s
    UNION ALL SELECT id, id + 2, task, 2, 0, '', '', '', '', 1, 1, 2, 0 FROM s
    UNION ALL SELECT 6, id + 2, task, sort, 0, '', '', '', '', 1, 1, 2, 0 FROM s;
-- фазы DTMF: направление (между комплексами) или генератор (один комплекс), затем посылка
WITH p(id, task, param, def, query) AS (VALUES (819, 8, 25, '1', 10), (868, 3, 25, '1', 10),
    (701, 6, 202, '1', 2), (701, 27, 202, '1', 2), (701, 28, 202, '1', 2)),
  c(param, sort, def, min, max, step, query) AS (VALUES (61, 1, '2', '1', '86399', '1', 1),
    (703, 3, '1234567890*#ABCD', '', '', '', 1), (705, 4, '-10', '-60', '10', '0.1', 1), (706, 5, '-8', '-60', '10', '0.1', 1),
    (707, 6, '697', '300', '3400', '1', 1), (708, 7, '770', '300', '3400', '1', 1), (709, 8, '852', '300', '3400', '1', 1),
    (710, 9, '941', '300', '3400', '1', 1), (711, 10, '1209', '300', '3400', '1', 1), (712, 11, '1336', '300', '3400', '1', 1),
    (713, 12, '1477', '300', '3400', '1', 1), (714, 13, '1633', '300', '3400', '1', 1), (715, 14, '70', '20', '1000', '1', 1),
    (716, 15, '70', '20', '1000', '1', 1), (717, 16, '500', '0', '5000', '1', 1), (64, 17, '1', '', '', '', 4))
INSERT INTO Table_SECTION_CYCLE_SETT SELECT id, param, task, 2, 1, def, '', '', '', 0, query, 2, 0 FROM p
    UNION ALL SELECT id, c.param, task, c.sort, 1, c.def, min, max, step, 0, c.query, 2, 0 FROM p, c;
-- фазы P.862: направление или генератор, файл, его уровень, опорная частота АЧХ, диапазон входа
WITH p(id, task, param, def, query) AS (VALUES (828, 8, 25, '2', 10), (877, 3, 25, '2', 10),
    (838, 6, 202, '1', 2), (838, 27, 202, '1', 2), (838, 28, 202, '1', 2)),
  c(param, sort, def, min, max, step, query) AS (VALUES (836, 2, '1', '0', '99', '1', 1),
    (899, 3, '-10', '-40', '0', '0.1', 1), (80, 4, '1020', '300', '3400', '1', 1), (64, 5, '1', '', '', '', 4))
INSERT INTO Table_SECTION_CYCLE_SETT SELECT id, param, task, 1, 1, def, '', '', '', 0, query, 2, 0 FROM p
    UNION ALL SELECT id, c.param, task, c.sort, 1, c.def, min, max, step, 0, c.query, 2, 0 FROM p, c;
-- фазы модема и бланка ответа: время, уровни групп частот DTMF, диапазон входа
WITH p(id, task) AS (VALUES (822, 8), (825, 8), (874, 3)),
  c(param, sort, def, min, max, step, query) AS (VALUES (61, 1, '60', '1', '86399', '1', 1),
    (705, 2, '-10', '-60', '10', '0.1', 1), (706, 3, '-8', '-60', '10', '0.1', 1), (64, 4, '1', '', '', '', 4))
INSERT INTO Table_SECTION_CYCLE_SETT SELECT id, param, task, sort, 1, def, min, max, step, 0, query, 2, 0 FROM p, c;
-- параметры измерений (Met_DTMF и Met_P862*); затухание - 3, АЧХ - AFR_dB_Hz (общая с другими видами);
-- 239 - норма, которую пассивный комплекс передаёт активному бланком ответа
INSERT INTO Table_MEAS_PARAM VALUES (300, 'Принято символов', '%', 0, 9, '0', '100', '1', '', '', 1, 0, 'DTMF_Sym_prc', '0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (301, 'Мин. уровень', 'дБм', 0, 9, '-60', '10', '0.1', '', '', 1, 0, 'DTMF_MinLev_dBm', '0.0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (302, 'Разность уровней групп', 'дБ', 0, 9, '0', '60', '0.1', '', '', 1, 0, 'DTMF_MaxDeltaLev_dB', '0.0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (303, 'Отклонение частоты', '%', 0, 9, '0', '100', '0.01', '', '', 1, 0, 'DTMF_MaxDeltaFreq_prc', '0.00', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (304, 'Мин. длительность посылки', 'мс', 0, 9, '0', '10000', '1', '', '', 1, 0, 'DTMF_MinTimeSend_ms', '0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (305, 'Мин. длительность паузы', 'мс', 0, 9, '0', '10000', '1', '', '', 1, 0, 'DTMF_MinTimePause_ms', '0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (306, 'Мин. сигнал/шум', 'дБ', 0, 9, '0', '100', '0.1', '', '', 1, 0, 'Min_SNR_dB', '0.0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (307, 'Символы', '', 5, 7, '0', '16', '1', '0', '16', 16, 0, 'DTMF_Sym_Npp', '0', 3, '84;85;', '84;85;238;239;', 30);
INSERT INTO Table_MEAS_PARAM VALUES (310, 'MOS', '', 0, 9, '1', '4.5', '0.01', '', '', 1, 0, 'MOS', '0.00', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (311, 'Качество прослушивания', '', 0, 9, '1', '4.5', '0.01', '', '', 1, 0, 'LQ', '0.00', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (312, 'Искажённые кадры', '', 0, 9, '0', '10000', '1', '', '', 1, 0, 'P862_Err_cnt', '0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (313, 'Потерянные кадры', '', 0, 9, '0', '10000', '1', '', '', 1, 0, 'P862_Loss_cnt', '0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (314, 'Размах задержки', 'мс', 0, 9, '0', '1000', '0.1', '', '', 1, 0, 'P862_DelayAm_ms', '0.0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (315, 'СКО задержки', 'мс', 0, 9, '0', '1000', '0.1', '', '', 1, 0, 'P862_DelaySKO_ms', '0.0', 7, '84;85;', '84;85;238;239;', 1);
INSERT INTO Table_MEAS_PARAM VALUES (316, 'Задержка', 'мс', 5, 7, '0', '1000', '100', '0', '5', 256, 0, 'P862_Delayl_ms_s', '0.0', 3, '84;85;', '84;85;238;239;', 3);
-- параметры измерений задач и сигналов
WITH s(id, task, signal) AS (VALUES (300, 8, 818), (309, 3, 867), (318, 6, 700), (327, 27, 700), (336, 28, 700)),
  m(k, param, h, l) AS (VALUES (0, 15, 'not use', 'not use'), (1, 300, '100', '100'), (2, 301, '0', '-30'),
    (3, 302, '6', '0'), (4, 303, '1.8', '0'), (5, 304, '1000', '40'), (6, 305, '1000', '40'), (7, 306, '100', '20'),
    (8, 307, '0;', '0;'))
INSERT INTO Table_TASK_MEASPARAM SELECT id + k, task, signal, param, signal + 2, k + 1, 2, h, l FROM s, m;
WITH s(id, task, signal) AS (VALUES (345, 8, 827), (355, 3, 876), (365, 6, 837), (375, 27, 837), (385, 28, 837)),
  m(k, param, h, l) AS (VALUES (0, 15, 'not use', 'not use'), (1, 310, '4.5', '3.5'), (2, 311, '4.5', '3.5'),
    (3, 3, '20', '-5'), (4, 312, '10', '0'), (5, 313, '10', '0'), (6, 314, '50', '0'), (7, 315, '20', '0'),
    (8, 100, '0;', '0;'), (9, 316, '0;', '0;'))
INSERT INTO Table_TASK_MEASPARAM SELECT id + k, task, signal, param, signal + 2, k + 1, 2, h, l FROM s, m;
INSERT INTO Table_TASK_MEASPARAM VALUES (395, 8, 821, 15, 823, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (396, 8, 824, 15, 826, 1, 2, 'not use', 'not use');
INSERT INTO Table_TASK_MEASPARAM VALUES (397, 3, 873, 15, 875, 1, 2, 'not use', 'not use');

COMMIT;
