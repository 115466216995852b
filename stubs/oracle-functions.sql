-- Stand-in for Oracle built-ins that MariaDB's Oracle mode lacks, as stored functions (loaded by
-- stubs/mariadb.sh into the stand-in database; created in MariaDB's default mode, not strict).
SET sql_mode = '';
DELIMITER //

DROP FUNCTION IF EXISTS TO_DATE //
-- TO_DATE(text, format): the Oracle format's YYYY, MM, DD, HH24, HH, MI and SS read the text;
-- as in Oracle, any of - / . : separates any two fields, and text with none of them reads the
-- fields by their widths (20240105 as YYYY/MM/DD).
CREATE FUNCTION TO_DATE(txt VARCHAR(64), fmt VARCHAR(64)) RETURNS DATETIME DETERMINISTIC
BEGIN
  DECLARE f VARCHAR(64) DEFAULT REPLACE(REPLACE(REPLACE(UPPER(fmt), '/', '-'), '.', '-'), ':', '-');
  SET f = REPLACE(f, 'HH24', '%H');
  SET f = REPLACE(f, 'YYYY', '%Y');
  SET f = REPLACE(f, 'MM', '%m');
  SET f = REPLACE(f, 'DD', '%d');
  SET f = REPLACE(f, 'HH', '%H');
  SET f = REPLACE(f, 'MI', '%i');
  SET f = REPLACE(f, 'SS', '%s');
  IF LOCATE('-', REPLACE(REPLACE(REPLACE(txt, '/', '-'), '.', '-'), ':', '-')) = 0 THEN
    SET f = REPLACE(f, '-', '');
  END IF;
  RETURN STR_TO_DATE(REPLACE(REPLACE(REPLACE(txt, '/', '-'), '.', '-'), ':', '-'), f);
END //

DROP FUNCTION IF EXISTS TRUNC //
-- TRUNC(number): the number without its fraction.
CREATE FUNCTION TRUNC(n DECIMAL(38,10)) RETURNS DECIMAL(38,0) DETERMINISTIC
RETURN TRUNCATE(n, 0) //

DROP FUNCTION IF EXISTS MONTHS_BETWEEN //
-- MONTHS_BETWEEN(d1, d2): whole months from d2 to d1, plus the days left over as 31sts.
CREATE FUNCTION MONTHS_BETWEEN(d1 DATETIME, d2 DATETIME) RETURNS DECIMAL(38,10) DETERMINISTIC
RETURN (YEAR(d1) - YEAR(d2)) * 12 + MONTH(d1) - MONTH(d2)
  + (DAY(d1) - DAY(d2) + (TIME_TO_SEC(d1) - TIME_TO_SEC(d2)) / 86400) / 31 //

DROP FUNCTION IF EXISTS WM_CONCAT //
-- WM_CONCAT(text): aggregate, the group's non-null values joined with commas.
CREATE AGGREGATE FUNCTION WM_CONCAT(s VARCHAR(4000)) RETURNS TEXT
BEGIN
  DECLARE r TEXT DEFAULT NULL;
  DECLARE CONTINUE HANDLER FOR NOT FOUND RETURN r;
  LOOP
    FETCH GROUP NEXT ROW;
    IF s IS NOT NULL THEN
      SET r = IF(r IS NULL, s, CONCAT(r, ',', s));
    END IF;
  END LOOP;
END //

DELIMITER ;
