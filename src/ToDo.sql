-- ToDo.sql
--
-- The plainest schema that Document's database queries need (MariaDB or MySQL).

CREATE TABLE vtasks (
	task_id		INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name		VARCHAR(255) NOT NULL DEFAULT '',
	notes		TEXT NOT NULL,
	progress	INT NOT NULL DEFAULT 0,
	priorityid	INT NOT NULL DEFAULT 0
);

CREATE TABLE vsubtasks (
	parenttaskid	INT NOT NULL,
	childtaskid		INT NOT NULL
);

CREATE VIEW vtasksubtasks AS
	SELECT parenttaskid, childtaskid FROM vsubtasks;
