-- Part of the stand-in for the Oracle database server: the Oracle built-ins that the jobs' SQL calls and that
-- MariaDB's Oracle mode lacks, as stored functions of the database the jobs connect to.
DELIMITER //
//
DELIMITER ;
