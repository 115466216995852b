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
  clinic_type VARCHAR2(20),
  clinic_position VARCHAR2(100)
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
  input_code VARCHAR2(20)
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
  stop_date DATE,
  units VARCHAR2(20)
);

-- 出诊医生排班: each schedule row with its clinic label's department and doctor
CREATE VIEW v_staff_dict_dr AS
SELECT r.*, i.clinic_type, i.doctor, i.clinic_dept, d.dept_code, d.dept_name, d.dept_rank,
       s.user_name, s.name, s.title
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label
  LEFT JOIN dept_dict d ON d.dept_code = i.clinic_dept
  LEFT JOIN staff_dict s ON s.user_name = i.doctor;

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
  insurance_no VARCHAR2(30),
  clinic_type VARCHAR2(20),
  first_visit_indicator NUMBER,
  visit_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  registering_date DATE,
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  clinic_charge NUMBER,
  registration_status NUMBER,
  clinic_no VARCHAR2(30),
  operator VARCHAR2(20),
  mode_code VARCHAR2(10),
  card_no VARCHAR2(30),
  card_name VARCHAR2(40),
  mr_provided_indicator NUMBER,
  patient_source VARCHAR2(20),
  media_source VARCHAR2(20),
  clinic_self NUMBER,
  pay_way VARCHAR2(20),
  trade_no VARCHAR2(50),
  fund_fee NUMBER,
  cash_fee NUMBER,
  self_fee NUMBER,
  insur_flag NUMBER
);

-- 挂号记录的留底, same columns as clinic_master
CREATE TABLE clinic_master_ly (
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
  insurance_no VARCHAR2(30),
  clinic_type VARCHAR2(20),
  first_visit_indicator NUMBER,
  visit_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  registering_date DATE,
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  clinic_charge NUMBER,
  registration_status NUMBER,
  clinic_no VARCHAR2(30),
  operator VARCHAR2(20),
  mode_code VARCHAR2(10),
  card_no VARCHAR2(30),
  card_name VARCHAR2(40),
  mr_provided_indicator NUMBER,
  patient_source VARCHAR2(20),
  media_source VARCHAR2(20),
  clinic_self NUMBER,
  pay_way VARCHAR2(20),
  trade_no VARCHAR2(50),
  fund_fee NUMBER,
  cash_fee NUMBER,
  self_fee NUMBER,
  insur_flag NUMBER
);

-- 平台号源编码: the new id and the old description date_label_timedesc
CREATE TABLE clinic_for_regist_ls (
  cfrl_new_id VARCHAR2(60),
  cfrl_old_desc VARCHAR2(100)
);

-- 病人主索引
CREATE TABLE pat_master_index (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  sex VARCHAR2(10),
  date_of_birth DATE,
  id_no VARCHAR2(20),
  next_of_kin_phone VARCHAR2(20),
  operator VARCHAR2(20),
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  create_date DATE
);

-- 就诊卡病人
CREATE TABLE pat_card_memo (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  sex VARCHAR2(10),
  date_of_birth DATE,
  charge_type VARCHAR2(20)
);

-- 候诊队列
CREATE TABLE outp_wait_queue (
  visit_date DATE,
  visit_no NUMBER,
  worked_indicator NUMBER
);

CREATE TABLE outp_counsel_patient_source (
  visit_date DATE,
  visit_no NUMBER
);

-- 护士站挂号场次
CREATE TABLE tb_registrationresolve (
  visit_date DATE,
  visit_text VARCHAR2(20),
  visit_no NUMBER
);

-- 预交金
CREATE TABLE prepayment_rcpt (
  patient_id VARCHAR2(20),
  rcpt_no VARCHAR2(20),
  amount NUMBER,
  transact_type VARCHAR2(20),
  pay_way VARCHAR2(20),
  transact_date DATE,
  operator_no VARCHAR2(20),
  visit_id NUMBER,
  used_flag VARCHAR2(1),
  card_no VARCHAR2(30)
);

-- 病人ID, 就诊号 (outpadm.visit_no in Oracle), 自助机收据号
CREATE SEQUENCE sq_patid;
CREATE SEQUENCE visit_no;
CREATE SEQUENCE seq_rcpt_zzj;
