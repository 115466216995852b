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
  dept_rank NUMBER,
  outp_or_inp VARCHAR2(2)
);

CREATE TABLE staff_dict (
  user_name VARCHAR2(20),
  name VARCHAR2(20),
  title VARCHAR2(20),
  dept_code VARCHAR2(20),
  job VARCHAR2(20)
);

-- 号类的收费项目
CREATE TABLE clinic_type_setting (
  clinic_type VARCHAR2(20),
  charge_item VARCHAR2(20),
  price_item VARCHAR2(20)
);

CREATE TABLE price_list (
  item_class VARCHAR2(2),
  item_code VARCHAR2(20),
  item_name VARCHAR2(100),
  item_spec VARCHAR2(50),
  units VARCHAR2(10),
  input_code VARCHAR2(20),
  price NUMBER,
  stop_date DATE
);

-- 门诊预交金收据
CREATE TABLE prepayment_rcpt (
  rcpt_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  transact_type VARCHAR2(20),
  transact_date DATE,
  pay_way VARCHAR2(20),
  amount NUMBER,
  operator_no VARCHAR2(20),
  visit_id NUMBER,
  used_flag VARCHAR2(1)
);

-- 出诊医生排班: each schedule row with its clinic label's department and doctor
CREATE VIEW v_staff_dict_dr AS
SELECT r.*, i.clinic_type, i.doctor, i.clinic_dept, d.dept_code, d.dept_name, d.dept_rank,
       s.user_name, s.name, s.title
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label
  LEFT JOIN dept_dict d ON d.dept_code = i.clinic_dept
  LEFT JOIN staff_dict s ON s.user_name = i.doctor;

-- 病人主索引
CREATE TABLE pat_master_index (
  patient_id VARCHAR2(20),
  inp_no VARCHAR2(20)
);

-- 住院记录
CREATE TABLE pat_visit (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  admission_date_time DATE,
  discharge_date_time DATE
);

-- 自助机押金收据号
CREATE SEQUENCE seq_rcpt_zzj;

-- 住院费用明细
CREATE TABLE inp_bill_detail (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  item_code VARCHAR2(20),
  item_name VARCHAR2(100),
  item_spec VARCHAR2(50),
  units VARCHAR2(20),
  amount NUMBER,
  item_price NUMBER,
  price_quotiety NUMBER,
  charges NUMBER,
  billing_date_time DATE
);

-- 住院清单打印记录
CREATE TABLE inp_bill_detail_print (
  ibdp_id VARCHAR2(20),
  patient_id VARCHAR2(20),
  billing_date_time DATE,
  ibdp_print VARCHAR2(20)
);
