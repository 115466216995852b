-- Tables, views and sequences of the hospital database that the service's SQL reads and writes
-- (Oracle DDL, loaded by stubs/mariadb.sh into MariaDB in Oracle mode).

-- 号表: one row a clinic label, date and time of day
CREATE TABLE clinic_for_regist (
  clinic_date DATE,
  clinic_label VARCHAR2(40),
  time_desc VARCHAR2(20),
  registration_limits NUMBER,
  appointment_limits NUMBER,
  current_no NUMBER,
  registration_num NUMBER,
  appointment_num NUMBER
);

-- 号别
CREATE TABLE clinic_index (
  clinic_label VARCHAR2(40),
  clinic_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  clinic_type VARCHAR2(20)
);

CREATE TABLE dept_dict (
  dept_code VARCHAR2(20),
  dept_name VARCHAR2(40),
  dept_rank NUMBER
);

CREATE TABLE staff_dict (
  user_name VARCHAR2(20),
  name VARCHAR2(20),
  title VARCHAR2(20),
  dept_code VARCHAR2(20),
  emp_no VARCHAR2(20),
  input_code VARCHAR2(20),
  job VARCHAR2(20),
  create_date DATE
);

-- 号类的收费项目
CREATE TABLE clinic_type_setting (
  clinic_type VARCHAR2(20),
  charge_item VARCHAR2(20),
  price_item VARCHAR2(20)
);

CREATE TABLE price_list (
  item_code VARCHAR2(20),
  price NUMBER,
  stop_date DATE
);

-- 出诊医生排班: each schedule row with its clinic label's department and doctor
CREATE VIEW v_staff_dict_dr AS
SELECT r.*, i.clinic_type, i.doctor, i.clinic_dept, d.dept_code, d.dept_name, d.dept_rank,
       s.user_name, s.name, s.title
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label
  LEFT JOIN dept_dict d ON d.dept_code = i.clinic_dept
  LEFT JOIN staff_dict s ON s.user_name = i.doctor;

-- 当日出诊安排: each schedule row with its clinic label's doctor (no column shared with staff_dict)
CREATE VIEW v_arrange AS
SELECT r.clinic_date, r.clinic_label, r.time_desc, r.registration_limits, r.appointment_limits,
       r.current_no, r.registration_num, r.appointment_num, i.doctor
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label;

-- 病人主索引
CREATE TABLE pat_master_index (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  sex VARCHAR2(10),
  date_of_birth DATE,
  id_no VARCHAR2(20),
  charge_type VARCHAR2(20),
  create_date DATE
);

-- 挂号记录
CREATE TABLE clinic_master (
  visit_date DATE,
  visit_no NUMBER,
  clinic_label VARCHAR2(40),
  visit_time_desc VARCHAR2(20),
  serial_no NUMBER,
  serial_no_actual NUMBER,
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  sex VARCHAR2(10),
  age NUMBER,
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  insurance_no VARCHAR2(40),
  clinic_type VARCHAR2(20),
  first_visit_indicator NUMBER,
  visit_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  registration_status NUMBER,
  registering_date DATE,
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  clinic_charge NUMBER,
  clinic_no VARCHAR2(20),
  operator VARCHAR2(20),
  mode_code VARCHAR2(10),
  card_name VARCHAR2(40),
  mr_provided_indicator NUMBER,
  patient_source VARCHAR2(20),
  media_source VARCHAR2(20),
  clinic_self NUMBER,
  pay_way VARCHAR2(20),
  trade_no VARCHAR2(40),
  fund_fee NUMBER,
  cash_fee NUMBER,
  self_fee NUMBER,
  insur_flag NUMBER,
  returned_date DATE
);

-- 挂号的分时说明
CREATE TABLE tb_registrationresolve (
  visit_date DATE,
  visit_no NUMBER,
  visit_text VARCHAR2(40)
);

-- 退号记录
CREATE TABLE clinic_returned_acct (
  visit_date DATE,
  visit_no NUMBER,
  clinic_label VARCHAR2(40),
  time_desc VARCHAR2(20),
  patient_id VARCHAR2(20),
  patient_name VARCHAR2(40),
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  operator VARCHAR2(20),
  returned_date DATE,
  returned_operator VARCHAR2(20),
  pay_way VARCHAR2(20)
);

-- 挂号序号 (outpadm.visit_no)
CREATE SEQUENCE visit_no;
