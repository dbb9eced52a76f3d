-- Schema of a processed measurement file (*.idf.sqlite, DatabaseVersion 9).
-- StorageDatabase runs this script on every processed file it opens for writing; the raw,
-- temporary and batch-index files get their own measurement table instead. CyvaLix and the
-- manager's DataFileIndexer read these tables. Key/value tables hold text values.

CREATE TABLE IF NOT EXISTS metadata (key TEXT, value TEXT);

CREATE TABLE IF NOT EXISTS measurement (
    measurement_id INTEGER PRIMARY KEY,
    mt BLOB,
    start_time TEXT,
    end_time TEXT
);

CREATE TABLE IF NOT EXISTS method (measurement_id INTEGER, k TEXT, v TEXT);
CREATE TABLE IF NOT EXISTS devicerecord (measurement_id INTEGER, k TEXT, v TEXT);
CREATE TABLE IF NOT EXISTS publicvars (measurement_id INTEGER, k TEXT, v TEXT);

CREATE TABLE IF NOT EXISTS measurementpart (
    measurementpart_id INTEGER PRIMARY KEY,
    measurement_id INTEGER,
    level INTEGER,
    cycle INTEGER,
    tstep INTEGER,
    sequenceindex INTEGER,
    sequencedepth INTEGER,
    usercycle INTEGER,
    muxchannel INTEGER,
    wexchannel INTEGER,
    measvalue REAL
);

-- statusbyte packs status | flags << 8 | current range << 16 | bipotentiostat range << 24.
CREATE TABLE IF NOT EXISTS point (
    point_id INTEGER PRIMARY KEY,
    measurementpart_id INTEGER,
    t REAL,
    x REAL,
    y REAL,
    z REAL,
    q REAL,
    statusbyte INTEGER
);

CREATE TABLE IF NOT EXISTS point_small (point_id INTEGER, measurement_id INTEGER, reason INTEGER);

CREATE TABLE IF NOT EXISTS pointdata (point_id INTEGER, i REAL, e REAL);

CREATE TABLE IF NOT EXISTS pointfra (
    point_id INTEGER,
    f REAL, cr REAL, devicestatus REAL, gainx REAL, gainy REAL, config2 REAL, lastedc REAL, lastidc REAL,
    ocp REAL, date1 REAL, date2 REAL, bcr REAL, z1 REAL, z2 REAL, f15 REAL, f16 REAL,
    cosx REAL, sinx REAL, cosy REAL, siny REAL, duration REAL, f22 REAL, f23 REAL, cos3x REAL,
    sin3x REAL, cos3y REAL, sin3y REAL, data1 REAL, data2 REAL, fraquality REAL, ohr REAL, dummy REAL
);

CREATE TABLE IF NOT EXISTS pretreatment (measurement_id INTEGER, measurementpart_id INTEGER, t REAL, y REAL, z REAL);
CREATE TABLE IF NOT EXISTS ocp (measurement_id INTEGER, t REAL, e REAL);
CREATE TABLE IF NOT EXISTS analog (point_id INTEGER, channel INTEGER, e REAL);

CREATE TABLE IF NOT EXISTS batchmethod (k TEXT, v TEXT);
CREATE TABLE IF NOT EXISTS batchprogress (line TEXT);
CREATE TABLE IF NOT EXISTS batchpackets (id INTEGER, data BLOB);

CREATE TABLE IF NOT EXISTS analysis (
    analysis_id INTEGER PRIMARY KEY,
    measurement_id INTEGER,
    description TEXT,
    type INTEGER
);
CREATE TABLE IF NOT EXISTS analysis_data (analysis_id INTEGER, k TEXT, v TEXT);

-- The point rows with statusbyte decoded. eovl and iovl are the potential and current overload
-- bits of the status byte; ext is the extended potential range bit of the flags byte.
CREATE VIEW IF NOT EXISTS point_expanded_status AS
SELECT
    point_id, measurementpart_id, t, x, y, z, q, statusbyte,
    statusbyte & 255 AS status,
    (statusbyte >> 8) & 255 AS flags,
    (statusbyte >> 16) & 255 AS cr,
    (statusbyte >> 24) & 255 AS bcr,
    (statusbyte & 32) = 32 AS eovl,
    (statusbyte & 4) = 4 AS iovl,
    ((statusbyte >> 8) & 4) = 4 AS ext
FROM point;
