-- Part of the stand-in for the Oracle database server: the Oracle built-ins that the jobs' SQL calls and that
-- MariaDB's Oracle mode lacks, as stored functions of the database the jobs connect to.
DELIMITER //

-- TO_DATE(text, format) with Oracle's format elements DD, MM, MON, YYYY, YY, RR, HH24, HH, MI, SS.
CREATE OR REPLACE FUNCTION TO_DATE(p_text VARCHAR2, p_format VARCHAR2) RETURN DATE
AS
  l_date DATE;
BEGIN
  l_date := STR_TO_DATE(p_text,
    REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(UPPER(p_format),
      'YYYY', '%Y'), 'YY', '%y'), 'RR', '%y'), 'MON', '%b'), 'MM', '%m'), 'DD', '%d'),
      'HH24', '%H'), 'HH', '%h'), 'MI', '%i'), 'SS', '%s'));
  IF p_text IS NOT NULL AND (l_date IS NULL OR DAYOFMONTH(l_date) = 0 OR MONTH(l_date) = 0) THEN
    SIGNAL SQLSTATE '22008' SET MESSAGE_TEXT = 'ORA-01858: the date does not fit its format';
  END IF;
  RETURN l_date;
END;
//

-- TO_NUMBER(text)
CREATE OR REPLACE FUNCTION TO_NUMBER(p_text VARCHAR2) RETURN DECIMAL(38,10)
AS
BEGIN
  RETURN CAST(p_text AS DECIMAL(38,10));
END;
//

-- TRUNC(date): the date at midnight.
CREATE OR REPLACE FUNCTION TRUNC(p_date DATE) RETURN DATE
AS
BEGIN
  RETURN CAST(CAST(p_date AS DATE) AS DATETIME);
END;
//

DELIMITER ;
